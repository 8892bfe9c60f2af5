/*
 * Submenu for template rows. It hides the switch bar on enable; back reactivates the owning row's
 * menu and destroys this one.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageChangeHelper;
using CoreFramework;

public class SettingItemTemplateMenu : SettingBaseMenu
{
    [HideInInspector]
    public SettingItemTemplate _ParentItem;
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
