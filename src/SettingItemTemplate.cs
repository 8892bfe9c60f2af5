/*
 * Setting row whose click builds a full-screen submenu with one row per allowed value and no
 * separator bars. The submenu is placed under the main menu's parent and stretched to fill it. The
 * main menu stays hidden until the submenu's back reactivates it through _BaseMenu.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;

public class SettingItemTemplate : SettingItemBase
{
    public GameObject _OptionMenuPrefab;

    private SettingItemTemplateMenu _CurrentItemMenu;

    private SettingMainMenu _CurrentMainMenu;

    private Transform _ParentRoot;

    protected override void OnMainClick()
    {
        GameObject menuObj = Instantiate(_OptionMenuPrefab);
        menuObj.SetActive(true);
        _CurrentItemMenu = menuObj.GetComponent<SettingItemTemplateMenu>();
        _CurrentMainMenu = gameObject.GetComponentInParent<SettingMainMenu>();
        _ParentRoot = _CurrentMainMenu.transform.parent;
        if (_CurrentItemMenu)
        {
            _CurrentItemMenu.transform.SetParent(_ParentRoot);
            _CurrentItemMenu.gameObject.transform.localScale = Vector3.one;
            // The submenu's back handler reads _BaseMenu through this reference to show the main
            // menu again.
            _CurrentItemMenu._ParentItem = (this);
            _CurrentItemMenu.GetComponent<RectTransform>().anchorMin = Vector3.zero;
            _CurrentItemMenu.GetComponent<RectTransform>().anchorMax = Vector3.one;
            _CurrentItemMenu.GetComponent<RectTransform>().offsetMin = Vector3.zero;
            _CurrentItemMenu.GetComponent<RectTransform>().offsetMax = Vector3.zero;
            _CurrentMainMenu.gameObject.SetActive(false);
        }

        // Index i is read from all three parallel lists, so the label and prefab lists must be at
        // least as long as _ValueList.
        for (int i = 0; i < _Data._ValueList.Count; i++)
        {
            string value = _Data._ValueList[i];
            string valueLocalizationText = _Data._ValueLocalizationTextList[i];

            GameObject valueObj = Instantiate(_Data._ValuePrefabList[i]);
            valueObj.SetActive(true);
            valueObj.transform.SetParent(_CurrentItemMenu._MainContentTrans);
            valueObj.transform.localScale = Vector3.one;
            valueObj.GetComponent<SettingValueBaseItem>().SetData(valueLocalizationText, value, _Data);
        }


    }
}
