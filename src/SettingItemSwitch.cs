/*
 * Setting row that toggles in place instead of opening a submenu; the switch is its own
 * SettingValueSwitchItem component. Start first hands that component the first value, then runs
 * the base setup. A click hands it value 0 or value 1, depending on the toggle state. A
 * CmdValueChangeMsg for the row's command moves the switch position before the base refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;
using HardwareInterface;

public class SettingItemSwitch : SettingItemBase
{
    private SettingItemToggleMenu _CurrentItemMenu;
    private SettingMainMenu _CurrentMainMenu;
    private Transform _ParentRoot;

    protected override void Start()
    {
        InitValueItem();
        base.Start();
    }

    protected override void OnMainClick()
    {
        UpdataValueItem();
    }

    /// <summary>
    /// Only index 0 is used. The component found is on this same object, so it must be a
    /// SettingValueSwitchItem.
    /// </summary>
    void InitValueItem()
    {
        _CurrentMainMenu = gameObject.GetComponentInParent<SettingMainMenu>();
        _ParentRoot = _CurrentMainMenu.transform.parent;

        for (int i = 0; i < _Data._ValueList.Count; i++)
        {
            string value = _Data._ValueList[i];
            string valueLocalizationText = _Data._ValueLocalizationTextList[i];
            SettingValueBaseItem valueItem = null;
            valueItem = gameObject.GetComponent<SettingValueBaseItem>();

            if (i == 0)
            {
                (valueItem as SettingValueSwitchItem).SetData(valueLocalizationText, value, _Data);
            }
        }
    }

    private void UpdataValueItem()
    {
        SettingValueSwitchItem switchItem = (gameObject.GetComponent<SettingValueBaseItem>() as SettingValueSwitchItem);

        // Needs at least two values: index 0 while the toggle reads on, index 1 otherwise.
        if (switchItem.GetToggleOnOff())
        {
            string valueLocalizationText = _Data._ValueLocalizationTextList[0];
            string value = _Data._ValueList[0];
            switchItem.SetData(valueLocalizationText, value, _Data);
        }
        else
        {
            string valueLocalizationText = _Data._ValueLocalizationTextList[1];
            string value = _Data._ValueList[1];
            switchItem.SetData(valueLocalizationText, value, _Data);
        }
    }

    protected override void OnCmdValueChange(CmdValueChangeMsg msg)
    {
        if (msg._DeviceCmd == _Data._DeviceOperationCmd)
        {
            SettingValueSwitchItem switchItem = (gameObject.GetComponent<SettingValueBaseItem>() as SettingValueSwitchItem);
            int position = 0;
            // Only the exact text "on" sets position 1; any other value, including "ON", gives 0.
            if (msg._Value.ToString() == "on")
            {
                position = 1;
            }
            else
            {
                position = 0;
            }
            switchItem._Check.SetState(position);
        }
        base.OnCmdValueChange(msg);
    }
}
