/*
 * Toggle submenu that shows its sub area only while the owning row's value is not "off". Start
 * applies this once, and each value change applies it again.
 */
using CoreFramework;
using HardwareInterface;
using UnityEngine;
using UnityEngine.UI;

public class SettingItemToggleMenu : SettingItemBaseMenu
{
    public Transform _SubContentTrans;

    [HideInInspector] public SettingValueToggleItem _ValueToggleItem;

    protected override void Start()
    {
        base.Start();
        // The message is not read, so null is passed here to apply the initial state.
        OnCmdValueChange(null);
    }

    protected override void OnCmdValueChange(CmdValueChangeMsg msg)
    {
        if (_ParentItem.GetDataValue() == "off")
        {
            _SubContentTrans.gameObject.SetActive(false);
        }
        else
        {
            _SubContentTrans.gameObject.SetActive(true);
        }
    }
}
