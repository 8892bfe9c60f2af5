/*
 * Version-update prompt. Awake hides the view and reads the screen type once, and each OnEnable
 * re-selects one of three layouts and fills its current-version title from Application.version.
 * ShowUpdateView fills that layout's new-version title and release text, keeps the callbacks,
 * download address and hash string, and shows the view. Confirm runs its callback, opens the
 * matching update panel, passes the address and hash to ProgramUpdate.StartUpdate, and switches
 * off the layout roots. Cancel and OnHide reset AppMain's mIsIgnoreHotkey and hide the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CoreFramework;

public class PIUpdateVersionView : UIView
{
    public static PIUpdateVersionView mInstance;

    public List<GameObject> _ViewObj;
    public List<LocalizedText> _NewVersionTitle;
    public List<LocalizedText> _CurrentVersionTitle;
    public List<Text> _Message;
    
    public List<GameObject> _MacUpdateView;

    public Button _ConfirmBtn;
    public Button _CancelBtn;

    public Action _CBConfirm;
    public Action _CBCancel;

    AppMain.SCREENTYPE mCurrentScreenType;

    protected override void Awake()
    {
        mInstance = this;
        Hide();

        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
        InitViewUI();
    }

    void InitViewUI()
    {
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            _ViewObj[0].SetActive(true);
            _ViewObj[1].SetActive(false);
            _ViewObj[2].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _ViewObj[0].SetActive(false);
            _ViewObj[1].SetActive(true);
            _ViewObj[2].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _ViewObj[0].SetActive(false);
            _ViewObj[1].SetActive(false);
            _ViewObj[2].SetActive(true);
        }
    }

    protected override void OnEnable()
    {
        // Runs again on every enable, so the layout roots switched off by OnConfirm come back the
        // next time the view is enabled.
        InitViewUI();

        string nowversion = Application.version;
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            // Application.version is passed as the argument of the localized current-version
            // string.
            _CurrentVersionTitle[0].SetLocalizationName("update_tips_cur_title", nowversion);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _CurrentVersionTitle[1].SetLocalizationName("update_tips_cur_title", nowversion);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _CurrentVersionTitle[2].SetLocalizationName("update_tips_cur_title", nowversion);
        }
        
        _ConfirmBtn.onClick.AddListener(OnConfirm);
        _CancelBtn.onClick.AddListener(OnCancel);

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        _ConfirmBtn.onClick.RemoveListener(OnConfirm);
        _CancelBtn.onClick.RemoveListener(OnCancel);

        base.OnDisable();
    }

    /// <summary>
    /// Uses activeInHierarchy, so an inactive parent also makes this false.
    /// </summary>
    public bool IsShowView()
    {
        if(gameObject.activeInHierarchy == true)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// msgparam must hold at least two entries, where [0] is the download address and [1] the hash
    /// string for StartUpdate; fewer throws IndexOutOfRangeException, and a null entry throws on
    /// ToString. message is shown as raw text, not looked up as a key.
    /// </summary>
    public void ShowUpdateView(string version, string message, Action okcb, Action cancelcb, params object[] msgparam)
    {
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            _NewVersionTitle[0].SetLocalizationName("update_tips_new_title", version);
            _Message[0].text = message;
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _NewVersionTitle[1].SetLocalizationName("update_tips_new_title", version);
            _Message[1].text = message;
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _NewVersionTitle[2].SetLocalizationName("update_tips_new_title", version);
            _Message[2].text = message;
        }

        _ConfirmBtn.gameObject.SetActive(true);
        _CancelBtn.gameObject.SetActive(true);

        _CBConfirm = okcb;
        _CBCancel = cancelcb;

        _DownloadAddr = msgparam[0].ToString();
        _Md5Str = msgparam[1].ToString();

        Show();
    }

    /// <summary>
    /// Kept from ShowUpdateView until OnConfirm passes them to ProgramUpdate.
    /// </summary>
    string _DownloadAddr;
    string _Md5Str;

    public void OnConfirm()
    {        
        if (_CBConfirm != null)
            _CBConfirm();

        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            // Opens the update panel for the current layout before the update starts.
            _MacUpdateView[0].SetActive(true);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _MacUpdateView[1].SetActive(true);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _MacUpdateView[2].SetActive(true);
        }
        
        ProgramUpdate.mInstance.StartUpdate(_DownloadAddr, _Md5Str);

        // Only the layout roots are switched off; Hide is not called, so the view stays enabled
        // and its listeners stay attached while the update panel shows.
        foreach (GameObject go in _ViewObj)
        {
            if (go.activeSelf)
            {
                go.SetActive(false);
            }
        }
    }

    public void OnCancel()
    {
        if (_CBCancel != null)
            _CBCancel();

        // Resets AppMain's mIsIgnoreHotkey to false; OnConfirm leaves that flag as it is.
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = false;

        Hide();
    }
    /// <summary>
    /// Closes without running _CBCancel, but resets the same flag as OnCancel.
    /// </summary>
    public void OnHide()
    {
        MonoSingleton<AppMain>.Instance.mIsIgnoreHotkey = false;
        Hide();
    }
    
}
