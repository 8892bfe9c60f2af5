/*
 * Modal prompt built on UIView with one or two buttons. Awake stores the instance in the static
 * mInstance, hides the view and reads AppMain's screen type once to pick one of three layouts in
 * _ViewObj (1K, 2K and 4K map to index 0, 1 and 2). Show and ShowConfirm fill that layout's
 * message and the shared title, switch on its buttons, store the callbacks and then call Show.
 * Each click handler runs its stored callback, hides the view, and turns drag-and-drop back on in
 * the player service if it is off. Only ShowConfirm turns drag-and-drop off first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CoreFramework;

public class PIChoiceMessageView : UIView
{
    /// <summary>
    /// Overwritten by each instance's Awake, so if two exist in a scene, the one awakened last is
    /// the one reached here.
    /// </summary>
    public static PIChoiceMessageView mInstance;

    public Button _RedButton;
    /// <summary>
    /// Indexed by screen type like _ViewObj (0 = 1K, 1 = 2K, 2 = 4K); Show and ShowConfirm toggle
    /// the entry at that index, but OnEnable attaches the click handler only to entry 0 of each
    /// list.
    /// </summary>
    public List<Button> _BlueButton;
    public List<Button> _CancelButton;

    /// <summary>
    /// These per-layout lists, like _Message, must hold at least three entries, or the indexing in
    /// InitViewUI, Show and ShowConfirm throws.
    /// </summary>
    public List<GameObject> _ViewObj;
    public LocalizedText _Title;
    public List<LocalizedText> _Message;
    public LocalizedText _RedText;
    public LocalizedText _BlueText;
    public LocalizedText _CancelText;

    public Action _CBRed;
    public Action _CBBlue;
    /// <summary>
    /// Set by Show; ShowConfirm leaves it unchanged because its cancel button is hidden.
    /// </summary>
    public Action _CBCancel;

    /// <summary>
    /// Read once in Awake and never refreshed, so a later change of AppMain's screen type does not
    /// switch layouts.
    /// </summary>
    AppMain.SCREENTYPE mCurrentScreenType;

    protected override void Awake()
    {
        mInstance = this;
        base.Awake();
        // Hide runs before the layout is chosen, so the dialog starts hidden whatever its state in
        // the scene.
        Hide();

        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
        InitViewUI();
    }

    void InitViewUI()
    {
        // A screen type outside these three matches no branch; every layout root keeps its scene
        // state, and Show then sets no message either.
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
        base.OnEnable();
        // Paired with the removals in OnDisable so that enabling again does not add the same
        // handler twice, which would run the callback twice per click.
        _RedButton.onClick.AddListener(OnRed);
        _BlueButton[0].onClick.AddListener(OnBlue);
        _CancelButton[0].onClick.AddListener(OnCancel);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _RedButton.onClick.RemoveListener(OnRed);
        _BlueButton[0].onClick.RemoveListener(OnBlue);
        _CancelButton[0].onClick.RemoveListener(OnCancel);
    }

    /// <summary>
    /// Two-button prompt: titlelocal and msglocal are localization keys, and msgparam, when
    /// non-null, is passed along with the message key.
    /// </summary>
    public void Show(string titlelocal, string msglocal, Action okcb, Action cancelcb, string oktext = "app_ok_btn", string canceltext = "app_cancel_btn", object[] msgparam = null)
    {        
        if (msgparam != null)
        {
            if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
            {
                _Message[0].SetLocalizationName(msglocal,msgparam);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
            {
                _Message[1].SetLocalizationName(msglocal, msgparam);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
            {
                _Message[2].SetLocalizationName(msglocal, msgparam);
            }
        }
        else
        {
            if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
            {
                _Message[0].SetLocalizationName(msglocal);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
            {
                _Message[1].SetLocalizationName(msglocal);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
            {
                _Message[2].SetLocalizationName(msglocal);
            }
        }
        
        // The title is one shared LocalizedText, unlike the per-layout message.
        _Title.SetLocalizationName(titlelocal);

        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            // Both buttons are switched on explicitly because ShowConfirm may have turned the
            // cancel button off on an earlier call.
            _BlueButton[0].gameObject.SetActive(true);
            _CancelButton[0].gameObject.SetActive(true);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _BlueButton[1].gameObject.SetActive(true);
            _CancelButton[1].gameObject.SetActive(true);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _BlueButton[2].gameObject.SetActive(true);
            _CancelButton[2].gameObject.SetActive(true);
        }
            
        // A second Show before any click replaces these, so the first caller's callbacks never
        // run.
        _CBBlue = okcb;
        _CBCancel = cancelcb;
        Show();
    }

    /// <summary>
    /// Single-button variant that switches drag-and-drop off on the player service while the prompt
    /// is up; the click handlers switch it back on.
    /// </summary>
    public void ShowConfirm(string titlelocal, string msglocal, Action okcb, string oktext = "app_ok_btn", object[] msgparam = null)
    {
        if (HardwareInterface.PIPlayer.PiPlayerService.mInstance.mIsInitDrag)
        {
            HardwareInterface.PIPlayer.PiPlayerService.mInstance.DeInitDragAndDrop();
        }

        if (msgparam != null)
        {
            if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
            {
                _Message[0].SetLocalizationName(msglocal, msgparam);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
            {
                _Message[1].SetLocalizationName(msglocal, msgparam);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
            {
                _Message[2].SetLocalizationName(msglocal, msgparam);
            }
        }
        else
        {
            if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
            {
                _Message[0].SetLocalizationName(msglocal);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
            {
                _Message[1].SetLocalizationName(msglocal);
            }
            else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
            {
                _Message[2].SetLocalizationName(msglocal);
            }
        }

        _Title.SetLocalizationName(titlelocal);

        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            _BlueButton[0].gameObject.SetActive(true);
            // Cancel is hidden, so only the blue button can close this prompt.
            _CancelButton[0].gameObject.SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _BlueButton[1].gameObject.SetActive(true);
            _CancelButton[1].gameObject.SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _BlueButton[2].gameObject.SetActive(true);
            _CancelButton[2].gameObject.SetActive(false);
        }

        _CBBlue = okcb;
        Show();
    }

    public void OnRed()
    {
        // The callback runs before Hide and before drag-and-drop is restored.
        if (_CBRed != null)
            _CBRed();
        Hide();

        // The check keeps InitDragAndDrop from running when it is already on; for prompts opened
        // by Show, which never turned it off, this is usually skipped.
        if (!HardwareInterface.PIPlayer.PiPlayerService.mInstance.mIsInitDrag)
        {
            HardwareInterface.PIPlayer.PiPlayerService.mInstance.InitDragAndDrop();
        }
    }

    public void OnBlue()
    {
        // Same order as OnRed: the stored callback, then Hide, then drag-and-drop back on.
        if (_CBBlue != null)
            _CBBlue();
        Hide();

        if (!HardwareInterface.PIPlayer.PiPlayerService.mInstance.mIsInitDrag)
        {
            HardwareInterface.PIPlayer.PiPlayerService.mInstance.InitDragAndDrop();
        }
    }

    public void OnCancel()
    {
        // Same order again; _CBCancel can only fire through a button made visible by Show.
        if (_CBCancel != null)
            _CBCancel();
        Hide();

        if (!HardwareInterface.PIPlayer.PiPlayerService.mInstance.mIsInitDrag)
        {
            HardwareInterface.PIPlayer.PiPlayerService.mInstance.InitDragAndDrop();
        }
    }
}
