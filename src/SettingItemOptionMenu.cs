/*
 * Option submenu with no code of its own, using SettingItemBaseMenu's title, switch bar and back
 * behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;
using CoreFramework;

public class SettingItemOptionMenu : SettingItemBaseMenu
{
}
