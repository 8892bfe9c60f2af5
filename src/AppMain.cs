using System;
using System.Collections.Generic;
using System.Linq;
using HardwareInterface;
using HardwareInterface.PIPlayer;
using UnityEngine;
using UnityEngine.UI;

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
    // What the compass reads of the two pano views.
    private CameraFovController mFileCamera, mStreamCamera;
    private PiPanoView_8k mStreamView;
    private GyroSphere mFileCompassMesh;
    private SphereController mFileMesh;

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
        GameObject ui = new GameObject("UI", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        new GameObject("ServerVersionCheck", typeof(ServerVersionCheck));
        new GameObject("OSCApiUtility", typeof(OSCAPI.OSCApiUtility));
        new GameObject("UNDLTool", typeof(UNDLTool));
        new GameObject("ThumbDownloader", typeof(ThumbDownloader));

        // The device manager; Init activates the child named after the device service.
        GameObject manager = new GameObject("HardwareInterfaceManager", typeof(LocalDeviceServiceBase));
        Inactive("PiPlayerService", manager).AddComponent<PiPlayerService>();
        manager.AddComponent<HardwareInterfaceManager>();

        BuildStreamView();
        BuildFileView();

        new GameObject("PIMainNavController", typeof(PIMainNavController));
        new GameObject("MediaPlayerController", typeof(MediaPlayerController));
        PIMainNavView nav = AddView<PIMainNavView>(ui, "PIMainNavView");
        BuildHomePage(nav.gameObject);
        BuildPlayerPage(nav.gameObject);
        AddView<PIChoiceMessageView>(ui, "PIChoiceMessageView");
        PIWaitingView waiting = AddView<PIWaitingView>(ui, "PIWaitingView", false);
        waiting._UIObjectText.ForEach(text => text.AddComponent<LocalizedText>());
        waiting.gameObject.SetActive(true);
        PIUpdateVersionView update = AddView<PIUpdateVersionView>(ui, "PIUpdateVersionView");
        // Per screen type, the dialog's titles and text in its panel, and the download's progress panel that confirm opens.
        for (int i = 0; i < 3; i++)
        {
            Under(update._ViewObj[i], update._NewVersionTitle[i], update._CurrentVersionTitle[i], update._Message[i]);
            Child("Progress", update._MacUpdateView[i]).AddComponent<Slider>();
            Child("Text", update._MacUpdateView[i]).AddComponent<Text>();
            update._MacUpdateView[i].SetActive(false);
        }
        // The scene's multi-state buttons are two-state switches.
        foreach (MultiStateButton button in Resources.FindObjectsOfTypeAll<MultiStateButton>())
        {
            button._StateImages.Skip(2).ToList().ForEach(image => DestroyImmediate(image.gameObject));
            button._StateImages.RemoveRange(2, button._StateImages.Count - 2);
            button._StateObject.Skip(2).ToList().ForEach(DestroyImmediate);
            button._StateObject.RemoveRange(2, button._StateObject.Count - 2);
        }
    }

    // The player page, hidden until a file or stream opens: the grid's line templates and rows, the
    // bar's background, the compare label, and the canvas groups that the toasts fade.
    private void BuildPlayerPage(GameObject nav)
    {
        PlayerView player = AddView<PlayerView>(nav, "PlayerView", false);
        foreach (GameObject line in new[] { player.mGridHorItem, player.mGridVerItem })
        {
            line.AddComponent<Image>();
            line.SetActive(false);
        }
        Child("Horizontal", player.mGridObj).AddComponent<HorizontalLayoutGroup>();
        Child("Vertical", player.mGridObj).AddComponent<VerticalLayoutGroup>();
        player.mUIObj.AddComponent<Image>();
        Child("Text", player.mCompareModeBG).AddComponent<Text>();
        foreach (UIFade fade in player.GetComponentsInChildren<UIFade>(true))
            fade.gameObject.AddComponent<CanvasGroup>();
        // The strip along the top that drags the borderless window.
        RectTransform drag = (RectTransform)Child("WindowDragArea", player.gameObject).transform;
        drag.anchorMin = new Vector2(0, 1);
        drag.anchorMax = Vector2.one;
        drag.sizeDelta = new Vector2(0, 40);
        drag.localPosition = new Vector3(0, Screen.height / 2f - 20, 0);
        drag.gameObject.AddComponent<Image>().color = Color.clear;
        drag.gameObject.AddComponent<WindowDragObject>();
        // The bar along the bottom of the page: its buttons, sound, progress and times under the containers that the
        // auto-hide hides; the previous/next buttons of each screen type under theirs, the 1K layout's shown.
        Under(player.mSoundObj, player.mSoundToggle, player.mSoundSlider);
        Under(player.mProcessObj, player.mProgress, player.mBufferProgress, player.mCurrentTime, player.mEndTime);
        Under(player.mCommonObj, player.mCompareBtn, player.mFlipHorizontalBtn, player.mFlipVerctialBtn, player.mPatrolBtn, player.mGridBtn,
            player.mSettingBtn, player.mInfoBtn, player.mRotateBtn, player.mViewModeBtn, player.mFullScreenBtn, player.mStopPlayBtn);
        Under(player.mUIObj, player.mSoundObj.transform, player.mProcessObj.transform, player.mCommonObj.transform, player.mPlayPauseButton);
        foreach (Component bar in new Component[] { player.mUIObj.transform, player.mControllerViewBg })
            bar.transform.localPosition = new Vector3(0, 40 - Screen.height / 2f, 0);
        for (int i = 0; i < player.mPreOrNextObjList.Count; i++)
        {
            Under(player.mPreOrNextObjList[i], player.mPreBtn[i], player.mNextBtn[i]);
            Under(player.mPreOrNextObj, player.mPreOrNextObjList[i].transform);
            player.mPreOrNextObjList[i].SetActive(i == 0);
        }
        // The info panels of each screen type in theirs, at the right edge that they slide in from; the compare
        // label and name until compare mode; no mask over a Mac title bar.
        for (int i = 0; i < player.mInfoViewObj.Count; i++)
        {
            Under(player.mInfoViewObj[i], player.mPhotoInfoViewObj[i], player.mVideoInfoViewObj[i], player.mLiveInfoViewObj[i]);
            player.mInfoViewObj[i].transform.localPosition = new Vector3(Screen.width / 2f, 0, 0);
        }
        // The file name along the top, below the drag strip, from the left edge that the compass pushes it off; the
        // frame rate beside it, under its left end.
        player.mFileName.rectTransform.sizeDelta = new Vector2(900, 30);
        player.mFileName.transform.localPosition = new Vector3(470 - Screen.width / 2f, Screen.height / 2f - 60, 0);
        player.mFpsText.rectTransform.sizeDelta = new Vector2(300, 30);
        player.mFpsText.transform.localPosition = new Vector3(170 - Screen.width / 2f, Screen.height / 2f - 90, 0);
        player.mCompareModeBG.SetActive(false);
        player.mCompareFileName.gameObject.SetActive(false);
        player.mMacTitleMask.gameObject.SetActive(false);
        // The patrol speed runs from 1 to 10; the window presets are toggles of one group.
        foreach (PlayerSetting setting in player.mSettingViewObj)
        {
            setting.mPatrolSpeedSlider.maxValue = 10;
            setting.mPatrolSpeedSlider.minValue = 1;
            ToggleGroup presets = Child("Windows", setting.gameObject).AddComponent<ToggleGroup>();
            for (WindowsSetting.WINDOWSTYPE type = 0; type < WindowsSetting.WINDOWSTYPE.NONE; type++)
            {
                GameObject preset = Child(type.ToString(), presets.gameObject);
                preset.AddComponent<Toggle>().group = presets;
                Child("BG", preset).AddComponent<RawImage>();
                preset.AddComponent<WindowsSetting>().mWindowsType = type;
            }
        }
        // The info panels scroll their content back to the top.
        foreach (GameObject scroll in player.mPhotoInfoViewObj.Select(v => v.mScrollViewObj).Concat(player.mVideoInfoViewObj.Select(v => v.mScrollViewObj)))
            scroll.AddComponent<ScrollRect>().content = (RectTransform)Child("Content", scroll).transform;
        // One compass a screen type, in the top left corner, shown by the player for the current one; the retry signs likewise.
        player.mCompassObj.ForEach(compass => compass.SetActive(false));
        Under(player.mCompassParentObj, player.mCompassObj.Select(compass => compass.transform).ToArray());
        player.mCompassParentObj.transform.localPosition = new Vector3(70 - Screen.width / 2f, Screen.height / 2f - 110, 0);
        player.mRetryObj.ForEach(retry => retry.SetActive(false));
        for (int i = 0; i < 3; i++)
        {
            CompassInfo compass = player.mCompassObj[i].AddComponent<CompassInfo>();
            Share(ref compass.mFileCamera, mFileCamera);
            Share(ref compass.mStreamCamera, mStreamCamera);
            Share(ref compass.mFileCompassMesh, mFileCompassMesh);
            Share(ref compass.mFileMesh, mFileMesh);
            Share(ref compass.mStreamCompassMesh, mStreamView._GyroSphereController);
            Share(ref compass.mStreamMesh, mStreamView._SphereController);
        }
    }

    // The home page, shown at load: per screen type, the closed stream URL panel with its history list, the closed
    // history panel, the settings panel, the label of the new-version button and the update check's buttons.
    private void BuildHomePage(GameObject nav)
    {
        HomePageView home = AddView<HomePageView>(nav, "HomePageView", false);
        home.mRtmpInputObj.ForEach(panel => panel.SetActive(false));
        home.mRecodeViewObj.ForEach(panel => panel.SetActive(false));
        for (int i = 0; i < 3; i++)
        {
            home.mRtmpInputObj[i].AddComponent<RtmpLinkListView>().RecodeListItem.gameObject.SetActive(false);
            home.mRecodeViewObj[i].AddComponent<RecodeListView>().RecodeListItem.gameObject.SetActive(false);
            MainSettingView setting = home.mSettingViewObj[i].AddComponent<MainSettingView>();
            Group(setting.gameObject, "LanguageGroup", setting.mLanguageToggles[0], setting.mLanguageToggles[1], setting.mLanguageToggles[2]);
            for (int j = 0; j < 4; j += 2)
            {
                Group(setting.gameObject, "VideoEncodingGroup", setting.mLocalVideoEncodingToggles[j], setting.mLocalVideoEncodingToggles[j + 1]);
                Group(setting.gameObject, "StreamEncodingGroup", setting.mStreamEncodingToggles[j], setting.mStreamEncodingToggles[j + 1]);
            }
            Child("Label", home.mVersionUpdateBtn[i]).AddComponent<LocalizedText>();
            // The version tip and the new-version button ask the update server; they are in the app info of their screen type.
            Under(home.mAppInfoObjList[i], home.mVersionTip[i].transform, home.mVersionUpdateBtn[i].transform);
            home.mVersionTip[i].AddComponent<Button>().onClick.AddListener(home.ShowUpdatView);
            home.mVersionUpdateBtn[i].AddComponent<Button>().onClick.AddListener(home.ShowUpdatView);
        }
        // The page the scene opens with: it hears the language loaded by the device service's Init.
        home.gameObject.SetActive(true);
    }

    // The live view: one sphere that the sphere, gyro and plane controllers take turns to move, and the
    // stream player with the mesh that MakePano builds under it.
    private void BuildStreamView()
    {
        GameObject go = Inactive("PiPanoView_8k", null);
        PiPanoView_8k view = go.AddComponent<PiPanoView_8k>();
        mStreamView = view;
        GameObject sphere = view._SphereController.gameObject;
        sphere.name = "Sphere";
        Share(ref view._GyroSphereController, sphere.AddComponent<GyroSphere>());
        Share(ref view._PlaneController, sphere.AddComponent<ScrollPlaneMeshController>());
        Camera camera = NewCamera(go, "MainCamera");
        view._PlaneController._PlaneCamera = camera;

        GameObject stream = Child("MultiFisheyePlayer", sphere);
        MultiFisheyePlayer player = stream.AddComponent<MultiFisheyePlayer>();
        MakePano pano = stream.AddComponent<MakePano>();
        stream.AddComponent<MeshController>();
        // MakePano's children are its meshes, so the player's logo object lives beside it.
        player.mLogoObj.transform.SetParent(sphere.transform, false);

        SphereMode_8k asteroid = Child("EPM_SPHEREASTEROID", go).AddComponent<SphereMode_8k>();
        Share(ref asteroid._SphereController, view._SphereController);
        asteroid.mIsFishMode = true;
        mStreamCamera = NewFovController(asteroid.gameObject, camera);
        GyroSphereMode_8k sphereIn = Child("EPM_SPHEREIN", go).AddComponent<GyroSphereMode_8k>();
        Share(ref sphereIn._GyroSphereController, view._GyroSphereController);
        NewFovController(sphereIn.gameObject, camera).gameObject.AddComponent<GyroController>();
        RawPlaneMode_8k plane = Child("EPM_RAWPLANE", go).AddComponent<RawPlaneMode_8k>();
        Share(ref plane._Controller, view._PlaneController);
        Share(ref plane._CameraFovController, NewFovController(plane.gameObject, camera));
        Share(ref plane.mRenderModleObj, pano);
        go.SetActive(true);
    }

    // The file view: the picture on a sphere turned by the gyro sphere mode, and the compare sphere beside it.
    private void BuildFileView()
    {
        GameObject go = Inactive("PIPanoView", null);
        go.AddComponent<PIPanoView>();
        // Two taps: the view's double tap.
        TapRecognizer doubleTap = go.AddComponent<TapRecognizer>();
        doubleTap.RequiredTaps = 2;
        doubleTap.EventMessageName = "OnDoubleTap";
        GameObject asteroid = Child("EPM_SPHEREASTEROID", go);
        mFileCamera = NewFovController(asteroid, NewCamera(asteroid, "Untagged"));
        // The drag's pitch and the wheel's pull-back move the controller, which carries the camera.
        mFileCamera._ControlCamera.transform.SetParent(mFileCamera.transform, false);
        mFileCamera.gameObject.AddComponent<GyroController>();
        GameObject sphere = Child("Sphere", asteroid);
        mFileCompassMesh = sphere.AddComponent<GyroSphere>();
        mFileMesh = sphere.AddComponent<SphereController>();
        mFileMesh.enabled = false;
        sphere.AddComponent<MeshFilter>();
        sphere.AddComponent<MeshRenderer>();
        RawPlaneMode plane = Child("EPM_RAWPLANE", go).AddComponent<RawPlaneMode>();
        plane._Controller.gameObject.AddComponent<MeshFilter>();
        plane._Controller.gameObject.AddComponent<MeshRenderer>();
        Camera flat = NewCamera(plane.gameObject, "Untagged");
        flat.orthographic = true;
        plane._Controller._PlaneCamera = flat;
        NewFovController(plane.gameObject, flat);
        NewCamera(go, "FullCamera_Compare");
        GameObject compare = Child("CompareSphere", go);
        compare.tag = "SphereMesh_Compare";
        compare.AddComponent<MeshFilter>();
        compare.AddComponent<MeshRenderer>();
        asteroid.AddComponent<GyroSphereMode>();
        go.SetActive(true);
    }

    private static Camera NewCamera(GameObject parent, string tag)
    {
        GameObject go = Child(tag == "Untagged" ? "Camera" : tag, parent);
        go.tag = tag;
        return go.AddComponent<Camera>();
    }

    private static CameraFovController NewFovController(GameObject parent, Camera camera)
    {
        GameObject go = Inactive("CameraFovController", parent);
        CameraFovController fov = go.AddComponent<CameraFovController>();
        Share(ref fov._ControlCamera, camera);
        // The narrowest view that the wheel and the double tap zoom to: a field of view, or the flat view's size.
        fov._MinFov = camera.orthographic ? 1 : 30;
        go.SetActive(true);
        return fov;
    }

    // Points a field that the scene filled with a fresh object at the object the scene shares, and drops the fresh one.
    private static void Share<T>(ref T field, T shared) where T : Component
    {
        if (field != null && field != shared)
            DestroyImmediate(field.gameObject);
        field = shared;
    }

    // Toggles of which one is on at a time.
    private static void Group(GameObject parent, string name, params Toggle[] toggles)
    {
        ToggleGroup group = Child(name, parent).AddComponent<ToggleGroup>();
        foreach (Toggle toggle in toggles)
            toggle.group = group;
    }

    private static void Under(GameObject parent, params Component[] children)
    {
        foreach (Component child in children)
            child.transform.SetParent(parent.transform, false);
    }

    private static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static GameObject Inactive(string name, GameObject parent)
    {
        GameObject go = Child(name, parent);
        go.SetActive(false);
        return go;
    }

    // A view under the UI root, stretched over it.
    private T AddView<T>(GameObject parent, string name, bool active = true) where T : Component
    {
        GameObject go = Child(name, parent);
        go.SetActive(active);
        RectTransform rt = (RectTransform)go.transform;
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.sizeDelta = Vector2.zero;
        return go.AddComponent<T>();
    }

    private void Start()
    {
        DeviceServiceSelector.GetDeviceService();
        HardwareInterfaceManager.Instance.Init();
        HardwareInterfaceManager.Instance.GetRemoteDeviceService().OnUILoadComplete();
        Resources.FindObjectsOfTypeAll<PIMainNavView>()[0].ShowOneView<HomePageView>();
        // PIPLAYER_CAMERA holds the text of a camera's QR code ("pi:IP:name").
        string camera = Environment.GetEnvironmentVariable("PIPLAYER_CAMERA");
        if (!string.IsNullOrEmpty(camera))
            CoreFramework.Message.Send(new C2C_QRCodeConnectCam { devStr = camera });
    }

    // The compass needle turns with the patrol by the same step as the view each frame.
    private void Update()
    {
        mPatrolAngle = mEnablePatrol ? Time.deltaTime * 4f * PiPlayerService.mInstance.mPatrolSpeed : 0;
        // Escape is the back key: the newest back handler runs.
        if (Input.GetKeyDown(KeyCode.Escape) && mOnBackStack.Count > 0)
            mOnBackStack.Pop().Invoke();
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
