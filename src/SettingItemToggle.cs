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
        GameObject obj = Instantiate(_OptionMenuPrefab);
        obj.SetActive(true);
        _CurrentItemMenu = obj.GetComponent<SettingItemToggleMenu>();
        _CurrentMainMenu = gameObject.GetComponentInParent<SettingMainMenu>();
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

            for (int i = 0; i < _Data._ValueList.Count; i++)
            {
                string v = _Data._ValueList[i];
                string vn = _Data._ValueLocalizationTextList[i];
                SettingValueBaseItem bi = null;
                if (i == 0)
                {
                    GameObject obj1 = Instantiate(_Data._ValuePrefabList[i]);
                    obj1.SetActive(true);
                    bi = obj1.GetComponent<SettingValueBaseItem>();
                    obj1.transform.SetParent(_CurrentItemMenu._MainContentTrans);
                    SettingValueToggleItem item = (bi as SettingValueToggleItem);
                    _CurrentItemMenu._ValueToggleItem = item;
                    obj1.transform.localScale = Vector3.one;
                    _CurrentItemMenu._ValueToggleItem.SetData(vn, v, _Data);
                }
                else if (i == 1)
                {
                    _CurrentItemMenu._ValueToggleItem.SetDataOn(vn);
                }
                else
                {
                    GameObject obj2 = Instantiate(_Data._ValuePrefabList[i]);
                    obj2.SetActive(true);
                    bi = obj2.GetComponent<SettingValueBaseItem>();
                    if (i == 2)
                    {
                        _CurrentItemMenu._ValueToggleItem._ValueItemWhenOn = bi;
                    }

                    obj2.transform.SetParent(_CurrentItemMenu._SubContentTrans);
                    obj2.transform.localScale = Vector3.one;
                    bi.SetData(vn, v, _Data);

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
                if (value == "off" || value == "0")
                {
                    _Desc.SetLocalizationName("capture_functions_photo_timer_off");
                    return;
                }
            }
            _Desc.SetLocalizationName(_Data.GetValueLocalizationTextByValue(value));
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
