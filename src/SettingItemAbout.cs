/*
 * Setting row with no code of its own; SettingItemTemplate supplies its click-to-open value
 * submenu.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;

public class SettingItemAbout : SettingItemTemplate
{
}
