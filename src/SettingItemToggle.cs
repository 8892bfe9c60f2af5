/*
 * Setting row whose click builds a full-screen submenu split in two. The first value becomes a
 * toggle row in the main area. Values from index 2 on become rows in a sub area, which
 * SettingItemToggleMenu shows or hides by the current value. The main menu stays hidden until the
 * submenu's back restores it. For the timer commands, Refresh shows a fixed off label when the
 * value is off or zero.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;

public class SettingItemToggle : SettingItemBase
{
    public GameObject _OptionMenuPrefab;

    private SettingItemToggleMenu _CurrentItemMenu;
    private SettingMainMenu _CurrentMainMenu;
    private Transform _ParentRoot;

    protected override void OnMainClick()
    {
        GameObject menuObj = Instantiate(_OptionMenuPrefab);
        menuObj.SetActive(true);
        _CurrentItemMenu = menuObj.GetComponent<SettingItemToggleMenu>();
        _CurrentMainMenu = gameObject.GetComponentInParent<SettingMainMenu>();
        _ParentRoot = _CurrentMainMenu.transform.parent;
        if (_CurrentItemMenu)
        {
            _CurrentItemMenu.transform.SetParent(_ParentRoot);
            _CurrentItemMenu.gameObject.transform.localScale = Vector3.one;
            // Set before the submenu's Start, which reads the title and later the current value
            // through this reference.
            _CurrentItemMenu._ParentItem = (this);
            _CurrentItemMenu.GetComponent<RectTransform>().anchorMin = Vector3.zero;
            _CurrentItemMenu.GetComponent<RectTransform>().anchorMax = Vector3.one;
            _CurrentItemMenu.GetComponent<RectTransform>().offsetMin = Vector3.zero;
            _CurrentItemMenu.GetComponent<RectTransform>().offsetMax = Vector3.zero;
            _CurrentMainMenu.gameObject.SetActive(false);

            for (int i = 0; i < _Data._ValueList.Count; i++)
            {
                string value = _Data._ValueList[i];
                string valueLocalizationText = _Data._ValueLocalizationTextList[i];
                SettingValueBaseItem valueItem = null;
                // Index 0 creates the toggle row and stores it on the menu. Index 1 makes no
                // object and only gives the toggle its second label, so it relies on index 0
                // having run.
                if (i == 0)
                {
                    GameObject valueObj = Instantiate(_Data._ValuePrefabList[i]);
                    valueObj.SetActive(true);
                    valueItem = valueObj.GetComponent<SettingValueBaseItem>();
                    valueObj.transform.SetParent(_CurrentItemMenu._MainContentTrans);
                    _CurrentItemMenu._ValueToggleItem = valueItem as SettingValueToggleItem;
                    valueObj.transform.localScale = Vector3.one;
                    _CurrentItemMenu._ValueToggleItem.SetData(valueLocalizationText, value, _Data);
                }
                else if (i == 1)
                {
                    _CurrentItemMenu._ValueToggleItem.SetDataOn(valueLocalizationText);
                }
                else
                {
                    GameObject valueObj = Instantiate(_Data._ValuePrefabList[i]);
                    valueObj.SetActive(true);
                    valueItem = valueObj.GetComponent<SettingValueBaseItem>();
                    // Index 2's row is also kept as the item tied to the toggle's on state.
                    if (i == 2)
                    {
                        _CurrentItemMenu._ValueToggleItem._ValueItemWhenOn = valueItem;
                    }

                    valueObj.transform.SetParent(_CurrentItemMenu._SubContentTrans);
                    valueObj.transform.localScale = Vector3.one;
                    valueItem.SetData(valueLocalizationText, value, _Data);

                    // Bars are added only between sub rows. With five values, rows 2, 3 and 4 are
                    // created, with bars after rows 2 and 3.
                    if (i < _Data._ValueList.Count - 1)
                    {
                        GameObject bar = Instantiate(_CurrentItemMenu._BarPrefab);
                        bar.transform.SetParent(_CurrentItemMenu._SubContentTrans);
                        bar.transform.localScale = Vector3.one;
                    }
                }
            }
        }
    }

    protected override void Refresh()
    {
        if (_Data == null)
            return;

        var value = GetDataValue();
        if (_Desc)
        {
            if (_Data._DeviceOperationCmd == ENUM_COMMAND_DEF.REQ_TIME_TAKE_PHOTO ||
                _Data._DeviceOperationCmd == ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO ||
                _Data._DeviceOperationCmd == ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_FEYE ||
                _Data._DeviceOperationCmd == ENUM_COMMAND_DEF.REQ_TIME_TAKE_VIDEO_STREET)
            {
                // Either "off" or "0" counts as off here. For example, a timer value "0" shows the
                // fixed label and returns before the list lookup.
                if (value == "off" || value == "0")
                {
                    _Desc.SetLocalizationName("capture_functions_photo_timer_off");
                    return;
                }
            }
            _Desc.SetLocalizationName(_Data.GetValueLocalizationTextByValue(value));
        }
    }

    /// <summary>
    /// Destroys the submenu this row opened last, if it still exists.
    /// </summary>
    public override void Clear()
    {
        if (_CurrentItemMenu != null)
        {
            Destroy(_CurrentItemMenu.gameObject);
        }

    }
}
