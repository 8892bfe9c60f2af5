/*
 * Runs a settings panel that slides between a hidden and a shown position and holds a patrol speed
 * slider. The speed is loaded from PlayerPrefs at start, pushed to PiPlayerService, and saved
 * again on every slider change. A C2C_OnHideWindowsSettingBG message deactivates the background of
 * every WindowsSetting child. Showing and hiding run as coroutines, and the AppMain and _isShow
 * flags follow their progress.
 */
using HardwareInterface.PIPlayer;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class PlayerSetting : MonoBehaviour
{
	public Slider mPatrolSpeedSlider;                           //航行速度

    Vector2 _hidePos;                                           //隐藏时的位置
    Vector2 _showPos;                                           //显示时的位置

    RectTransform _rectTransfrom;                               //设置界面UI容器

    [HideInInspector]
    public bool _isShow;                                        //窗体是否显示

    float moveSpeed = 3;                                        //显示和隐藏时窗体移动的速度

    public static PlayerSetting mInstance;                      //单例模式

    WindowsSetting[] mSettingToggle;

    /// <summary>
    /// Sets the singleton modle
    /// </summary>
    private void Awake()
    {
        mInstance = this;
        _rectTransfrom = this.gameObject.GetComponent<RectTransform>();
        // The y of both positions is left at 0. For example, offsetMax.x = 400 gives a hidden x of
        // 200 and a shown x of -200.
        _hidePos = new Vector2(_rectTransfrom.offsetMax.x / 2.0f, _hidePos.y);
        _showPos = new Vector2(_hidePos.x - _rectTransfrom.offsetMax.x, _hidePos.y);

        _isShow = false;
    }

    // Use this for initialization
    void Start () {
        // The stored value is assigned before OnSpeed is subscribed, so loading it does not
        // trigger a save. When no value is stored, the speed defaults to 1.0.
        mPatrolSpeedSlider.value = PlayerPrefs.GetFloat("PatrolSpeed", 1.0f);
        PiPlayerService.mInstance.mPatrolSpeed = mPatrolSpeedSlider.value;//航线速度
        mPatrolSpeedSlider.onValueChanged.AddListener(OnSpeed);
        CoreFramework.Message.AddListener<C2C_OnHideWindowsSettingBG>(OnHideWindowsSettingBG);

        mSettingToggle = this.gameObject.GetComponentsInChildren<WindowsSetting>();
    }

    private void OnDestroy()
    {
        mPatrolSpeedSlider.onValueChanged.RemoveListener(OnSpeed);
        CoreFramework.Message.RemoveListener<C2C_OnHideWindowsSettingBG>(OnHideWindowsSettingBG);
    }

    /// <summary>
    /// This reads the slider instead of the speed argument, but both hold the same value.
    /// </summary>
    void OnSpeed(float speed)
    {
        PiPlayerService.mInstance.mPatrolSpeed = mPatrolSpeedSlider.value;
        PlayerPrefs.SetFloat("PatrolSpeed", mPatrolSpeedSlider.value);
        PlayerPrefs.Save();
    }

    private void OnHideWindowsSettingBG(C2C_OnHideWindowsSettingBG msg)
    {
        Debug.Log("OnHideWindowsSettingBG");
        foreach (var item in mSettingToggle)
        {
            if (item.mBG.gameObject.activeInHierarchy)
            {
                item.mBG.gameObject.SetActive(false);
            }
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void ShowMenu()
    {
        // The menu opens only when a player file URL is set.
        if (!StringExtension.IsNullOrEmpty(PiPlayerService.mInstance.mPlayerFileUrl))
        {
            StartCoroutine(Appear());
        }
    }

    public void HideMenu()
    {
        StartCoroutine(Disappear());
    }

    IEnumerator Disappear()
    {
        // Both flags are cleared at once, before the slide-out starts.
        MonoSingleton<AppMain>.Instance.mSettingView = false;

        _isShow = false;
        //保存当前时间  
        float time = Time.time;
        //计算时间差  
        float timeDiff = 0.0f;
        while (timeDiff < 1.0f)
        {
            // With moveSpeed 3, timeDiff reaches 1 after about a third of a second. Vector2.Lerp
            // clamps any overshoot, so the last frame lands exactly on the target position.
            timeDiff = (Time.time - time) * moveSpeed;
            _rectTransfrom.anchoredPosition = Vector2.Lerp(_showPos, _hidePos, timeDiff);

            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Appear()
    {
        //保存当前时间  
        float time = Time.time;
        //计算时间差  
        float timeDiff = 0.0f;

        while (timeDiff < 1.0f)
        {
            timeDiff = (Time.time - time) * moveSpeed;

            _rectTransfrom.anchoredPosition = Vector2.Lerp(_hidePos, _showPos, timeDiff);

            yield return new WaitForEndOfFrame();
        }

        // The flags are set only after the slide-in has finished.
        MonoSingleton<AppMain>.Instance.mSettingView = true;
        _isShow = true;
    }
}
