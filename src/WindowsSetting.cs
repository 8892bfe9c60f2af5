/*
 * Drives one window-size toggle per aspect ratio in windowed mode. Choosing a toggle resizes the
 * window to its ratio, keeping the current height unless the monitor is too narrow, and saves the
 * type and size in PlayerPrefs. While the settings view is open, Update checks once a second
 * whether the window size changed. If it did, ResetToggleState silently clears toggles whose ratio
 * no longer fits or reapplies the saved type. Full screen disables the toggles.
 */
using UnityEngine;
using UnityEngine.UI;

public class WindowsSetting : MonoBehaviour
{
	public enum WINDOWSTYPE{
		_Default,
		_2_1,
		_16_9,
		_16_10,
		_4_3,
		_1_1,
		_9_16,
		_10_16,
		NONE,
	}

	public WINDOWSTYPE mWindowsType;
	[HideInInspector]
	public RawImage mBG;
	Toggle mWindowsSetToggle;
	int mWidth,mHeight;
	int mMaxWidth,mFitWidth;
	float mUpdateTime;
	int mLastWidth = -1,mLastHeight = -1;
	/// <summary>
	/// A window counts as standard when its ratio is within 0.01 of one of these; 1280*720 gives
	/// 1.778 and matches 16/9.
	/// </summary>
	float[] mAspectRatios = { 16.0f / 9.0f, 16.0f / 10.0f, 2.0f, 4.0f / 3.0f, 1, 0.8f, 0.625f, 0.5625f };

	void Awake()
	{
		mBG = gameObject.GetComponentInChildren<RawImage>();
		mBG.gameObject.SetActive(false);
		mWindowsSetToggle = gameObject.GetComponent<Toggle>();
		mWindowsSetToggle.onValueChanged.AddListener(OnValueChange);
		// The monitor's width caps every ratio-based resize.
		mMaxWidth = Screen.currentResolution.width;
	}

	// Use this for initialization
	void Start()
	{
		
	}

	void OnDestroy()
	{
		
	}

	void OnEnable()
	{
		
	}

	void OnDisable()
	{
		
	}

	public void OnValueChange(bool isOn)
	{
		if (Screen.fullScreen)
			return;
		Debug.Log("OnValueChange:" + mWindowsType + "----isOn:" + isOn);
		if (isOn == false) {
			// When switched off, the background marker stays visible only on the toggle whose type
			// is the saved one, which defaults to "_16_9".
			if (PlayerPrefs.GetString ("WindowsType", "_16_9")
				== mWindowsType.ToString ()) {
				mBG.gameObject.SetActive (true);
			} else {
				mBG.gameObject.SetActive (false);	
			}
		} else {
			// Broadcasts the selection so other listeners can hide their background markers before
			// this toggle applies its size.
			CoreFramework.Message.Send (new C2C_OnHideWindowsSettingBG ());

			switch (mWindowsType) {
			case WINDOWSTYPE._Default:
                   // The default size depends on the app's screen type: 1280*720, or 1920*1080 at
                   // 2K, or 2880*1620 at 4K.
                   int width = 1280;
                   int height = 720;

                if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    width = 1920;
                    height = 1080;
                }
                if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    width = 2880;
                    height = 1620;
                }



                Screen.SetResolution (width, height, false);
				break;
			case WINDOWSTYPE._16_9:
				ToDestWindows (16, 9, false);
				break;
			case WINDOWSTYPE._16_10:
				ToDestWindows (16, 10, false);
				break;
			case WINDOWSTYPE._2_1:
				ToDestWindows (2, 1, false);
				break;
			case WINDOWSTYPE._4_3:
				ToDestWindows (4, 3, false);
				break;
			case WINDOWSTYPE._1_1:
				ToDestWindows (1, 1, false);
				break;
			case WINDOWSTYPE._9_16:
				ToDestWindows (9, 16, false);
				break;
			case WINDOWSTYPE._10_16:
				ToDestWindows (10, 16, false);
				break;
			}

			PlayerPrefs.SetString ("WindowsType", mWindowsType.ToString ());

			// Saves Screen.width and Screen.height as read right after the resize request.
			PlayerPrefs.SetInt ("PlayerWidth", Screen.width);
			PlayerPrefs.SetInt ("PlayerHeight", Screen.height);
			PlayerPrefs.Save ();

			mWindowsSetToggle.isOn = isOn;

		}
	}

	void ToDestWindows(int mDestW,int mDestH,bool mToPortraitScreen)
	{
		if (!mToPortraitScreen) {
			// Keeps the current height and derives the width with integer math. At height 1080,
			// 2:1 asks for 2160, which on a 1920-wide monitor falls back to 1920*960.
			mFitWidth = mHeight * mDestW / mDestH;
			if (mFitWidth > mMaxWidth) {
				Screen.SetResolution (mMaxWidth, mMaxWidth * mDestH / mDestW, false);
			} else {
				Screen.SetResolution (mFitWidth, mHeight, false);
			}
		}
	}

	void ResetToggleState()
	{
		if (Screen.fullScreen) {
			if (mWindowsSetToggle.isOn) {
				// The listener is removed around the change so that clearing the toggle does not
				// run OnValueChange.
				mWindowsSetToggle.onValueChanged.RemoveListener (OnValueChange);
				mWindowsSetToggle.isOn = false;
				mWindowsSetToggle.onValueChanged.AddListener (OnValueChange);
			}
			mWindowsSetToggle.enabled=false;
			return;
		} else {
			mWindowsSetToggle.enabled = true;
		}
	
		// A zero width or height falls back to the default size for the screen type.
		if (mWidth == 0 || mHeight == 0) {
			mWidth = 1280;
			mHeight = 720;

			if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K) {
				mWidth = 1920;
				mHeight = 1080;
			}

			if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K) {
				mWidth = 2880;
				mHeight = 1620;
			}
		}

		float mScreenRatio = (float)mWidth / mHeight;
		bool mIsMatch = false;
		foreach (float item in mAspectRatios) {
			if (Mathf.Abs (mScreenRatio - item) < 0.01) {
				mIsMatch = true;
			}
		}
		if (!mIsMatch) {
			if (mWindowsSetToggle.isOn) {
				mWindowsSetToggle.onValueChanged.RemoveListener (OnValueChange);
				mWindowsSetToggle.isOn = false;
				mWindowsSetToggle.onValueChanged.AddListener (OnValueChange);
			}
		} else if (PlayerPrefs.GetString ("WindowsType", "_16_9") 
			== mWindowsType.ToString ()) {
			// A matching ratio on the toggle of the saved type reapplies the selection, which
			// resizes and saves again.
			OnValueChange (true);
		}
	}

	// Update is called once per frame
	void Update()
	{
		mWidth = Screen.width;
		mHeight = Screen.height;
		if (MonoSingleton<AppMain>.Instance.mSettingView) {
			if (Time.time - mUpdateTime > 1.0f) {
				mUpdateTime = Time.time;
				UpdateSecond ();
			}
		} else {
			// Resetting the last width forces a check once the settings view opens again, and
			// restarting the timer delays that check by a second.
			mLastWidth = -1;
			mUpdateTime = Time.time;
		}
	}

	void UpdateSecond()
	{
		// Only a changed window size triggers the toggle re-evaluation.
		if (mWidth == mLastWidth && mHeight == mLastHeight)
			return;

		mLastWidth = mWidth;
		mLastHeight = mHeight;
		ResetToggleState ();
		
	}
}
