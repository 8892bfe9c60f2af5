using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The class the engine starts: the root of the main scene. The scene file is not kept, so the start builds its objects.
/// </summary>
public class AppMain : MonoSingleton<AppMain>
{
    public enum SCREENTYPE
    {
        _1K = 0,
        _2K = 1,
        _4K = 2,
        _720P = _1K,
        _1080P = _1K,
    }

    public SCREENTYPE mCurrentScreenType = SCREENTYPE._1K;
    public bool mIsIgnoreHotkey = false;
    public bool mIsSucessedLiving = false;
    public bool mIsSaveUrl = true;
    public bool mHorizontalFlip = false;
    public bool mEnablePatrol = false;
    public float mPatrolAngle = 0;
    public bool mSettingView = false;
    public bool mUseHardDecode = false;
    public bool mStreamUseHardDecode = false;
    public bool mVideoLoop = false;
    public Action _OnQuitAction;

    private readonly Stack<Action> mOnBackStack = new Stack<Action>();
    private bool mSceneBuilt = false;

    public override void Awake()
    {
        base.Awake();
        mCurrentScreenType = GetScreenType(Screen.currentResolution.width);
        LoadSettings();
        BuildScene();
    }

    // The display decides the layout: the player's default window (1280x720, 1920x1080, 2880x1620) must fit on it.
    public static SCREENTYPE GetScreenType(int displayWidth)
    {
        if (displayWidth >= 3840)
            return SCREENTYPE._4K;
        if (displayWidth >= 2560)
            return SCREENTYPE._2K;
        return SCREENTYPE._1K;
    }

    // The settings panel writes these as "true"/"false".
    public void LoadSettings()
    {
        mUseHardDecode = PlayerPrefs.GetString("SetVideoEncoding", "false") == "true";
        mStreamUseHardDecode = PlayerPrefs.GetString("SetStreamEncoding", "false") == "true";
        mVideoLoop = PlayerPrefs.GetString("SetVideoLoop", "false") == "true";
    }

    private void BuildScene()
    {
        if (mSceneBuilt)
            return;
        mSceneBuilt = true;
        GameObject canvas = new GameObject("UI");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<UnityEngine.UI.CanvasScaler>();
        canvas.AddComponent<UnityEngine.UI.GraphicRaycaster>();
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        AddView<PIWaitingView>(canvas, "PIWaitingView");
    }

    // A view under the UI root, stretched over it.
    private T AddView<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        RectTransform rt = (RectTransform)go.transform;
        rt.SetParent(parent.transform, false);
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return go.AddComponent<T>();
    }

    public void PushOnBack(Action onBack)
    {
        if (onBack != null)
            mOnBackStack.Push(onBack);
    }

    public void ClearOnBackStack()
    {
        mOnBackStack.Clear();
    }
}
