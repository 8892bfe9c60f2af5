/*
 * Setting row that, when clicked, builds a full-screen submenu listing every allowed value. The
 * main menu stays hidden until that submenu's back restores it. Its value text is the resolved
 * localized string, trimmed for some capture-quality commands and written directly rather than by
 * key. Clear destroys any submenu this row still owns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;

public class SettingItemOption : SettingItemBase
{
    public GameObject _OptionMenuPrefab;

    private SettingItemOptionMenu _CurrentItemMenu;
    private SettingMainMenu _CurrentMainMenu;
    private Transform _ParentRoot;

    protected override void OnMainClick()
    {
        GameObject menuObj = Instantiate(_OptionMenuPrefab);
        menuObj.SetActive(true);
        _CurrentItemMenu = menuObj.GetComponent<SettingItemOptionMenu>();
        _CurrentMainMenu = gameObject.GetComponentInParent<SettingMainMenu>();
        // The submenu is placed beside the main menu, under the same parent, then stretched with
        // zero anchors and offsets to fill that parent.
        _ParentRoot = _CurrentMainMenu.transform.parent;
        if (_CurrentItemMenu)
        {
            _CurrentItemMenu.transform.SetParent(_ParentRoot);
            _CurrentItemMenu.gameObject.transform.localScale = Vector3.one;
            _CurrentItemMenu._ParentItem = (this);
            _CurrentItemMenu.GetComponent<RectTransform>().anchorMin = Vector3.zero;
            _CurrentItemMenu.GetComponent<RectTransform>().anchorMax = Vector3.one;
            _CurrentItemMenu.GetComponent<RectTransform>().offsetMin = Vector3.zero;
            _CurrentItemMenu.GetComponent<RectTransform>().offsetMax = Vector3.zero;
            _CurrentMainMenu.gameObject.SetActive(false);
        }

        // Index i is read from _ValueList, _ValueLocalizationTextList and _ValuePrefabList, so the
        // other two lists must be at least as long as _ValueList. Bars go only between rows, e.g.
        // three values give two bars.
        for (int i = 0; i < _Data._ValueList.Count; i++)
        {
            string value = _Data._ValueList[i];
            string valueLocalizationText = _Data._ValueLocalizationTextList[i];

            GameObject valueObj = Instantiate(_Data._ValuePrefabList[i]);
            valueObj.SetActive(true);
            valueObj.transform.SetParent(_CurrentItemMenu._MainContentTrans);
            valueObj.transform.localScale = Vector3.one;
            valueObj.GetComponent<SettingValueBaseItem>().SetData(valueLocalizationText, value, _Data);

            if (i < _Data._ValueList.Count - 1)
            {
                GameObject bar = Instantiate(_CurrentItemMenu._BarPrefab);
                bar.transform.SetParent(_CurrentItemMenu._MainContentTrans);
                bar.transform.localScale = Vector3.one;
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
            string desc = Singleton<LocalizationConfig>.Instance.GetStringByName(_Data.GetValueLocalizationTextByValue(value));

            if (_Data._DeviceOperationCmd == ENUM_COMMAND_DEF.REQ_SET_PHOTO_QUALITY)
            {
                // Keeps the text up to and including the first K. With no K, IndexOf gives -1 and
                // the result is empty.
                desc = desc.Substring(0, desc.IndexOf("K") + 1);
            }
            else if(_Data._DeviceOperationCmd == ENUM_COMMAND_DEF.REQ_SET_RECORDER_QUALITY|| _Data._DeviceOperationCmd == ENUM_COMMAND_DEF.REQ_SET_RECORDER_FEYE_QUALITY)
            {
                // Keeps the first and fourth space-separated words, e.g. "a b c d e" becomes "a
                // d". The text needs at least four words.
                string[] items = desc.Split(' ');

                desc = items[0] + " " + items[3];
            }

            _Desc.text = desc;
        }
    }

    public override void Clear()
    {
        if (_CurrentItemMenu != null)
        {
            Destroy(_CurrentItemMenu.gameObject);
        }

    }
}
