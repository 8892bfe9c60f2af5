/*
 * Submenu opened by a setting row. It titles itself from the row's data and hides the switch bar;
 * on back it restores the row's menu and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;
using CoreFramework;

public class SettingItemBaseMenu : SettingBaseMenu
{
    [HideInInspector]
    public SettingItemBase _ParentItem;
    protected override void Start()
    {
        base.Start();
        _Title.SetLocalizationName(_ParentItem.GetData()._TitleLocalizationText);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        Bool_Base_Msg.Send<V2V_ShowHideSwitchBar>(false);
    }
    protected override void OnBack()
    {
        _ParentItem._BaseMenu.gameObject.SetActive(true);
        GameObject.Destroy(gameObject);
    }
}
