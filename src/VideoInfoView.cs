/*
 * Shows a slide-in panel of metadata for the file currently open in the player. ShowMenu reads the
 * player's file URL and slides the panel in. It then fills each field through the native
 * Mp4Analyzer handle (create, query into stack locals, release), plus PiFileInfo lookups for the
 * serial, focus and stitch parameters. The stitch-parameter text is kept truncated to a
 * screen-type width: the unfold and fold buttons swap between full and truncated text, and the
 * copy button puts the full text on the clipboard. HideMenu folds the text and slides the panel
 * back out, with both slides run as coroutines paced by moveSpeed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

public class VideoInfoView : MonoBehaviour
{
	/// <summary>
	/// Native library name shared by every DllImport entry below.
	/// </summary>
	const string dllName = "Mp4Analyzer";

	string mFilePath;

	public GameObject mScrollViewObj;

	public GameObject mLodingObj;
	
	public Button mUnflodBtn;

	public Button mFlodBtn;

	public Button mCopyBtn;

	public InputField mFileName;

	public InputField mPath;

	public InputField mCreatTime;

	public InputField mModifyTime;

	public InputField mDuration;

	public InputField mSize;

	public InputField mResolution;

	public InputField mFps;

	public InputField mBitrate;

	public InputField mCodeType;

	public InputField mMoledCamera;

	public InputField mSN;

	public InputField mMake;

	public InputField mSoftware;

	public InputField mIsPano;

	public InputField mProjectionType;

	public InputField mStitchFocus;

	public Text mStitchParam;

	Thread mThread;

	public float moveSpeed = 3;

	Vector2 _hidePos;
	Vector2 _showPos;
	RectTransform _rectTransfrom;
	
	[HideInInspector]
	public bool _isShow;

	public UIFade mToast;

	/// <summary>
	/// Native analyzer handle, usable only between a successful PiMp4Analyzer_Create and the
	/// PiMp4Analyzer_Release near the end of ShowMenu.
	/// </summary>
	private IntPtr mAnalyzer;

	Mp4File mMp4File;

	bool mIsFinishOpen = false;

	/// <summary>
	/// Each numeric getter takes the handle plus pointers to caller-owned storage that the native
	/// side writes into; the string getters return pointers to ANSI text, which is read with
	/// PtrToStringAnsi.
	/// </summary>
	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_Create")]
	public static extern Int32 PiMp4Analyzer_Create(
		out IntPtr ppObj,
		IntPtr path);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_Release")]
	public static extern Int32 PiMp4Analyzer_Release(IntPtr Obj);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetResolution")]
	public static extern Int32 PiMp4Analyzer_GetResolution(IntPtr Obj,
		IntPtr pWidth, IntPtr pHeight);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetDuration")]
	public static extern Int32 PiMp4Analyzer_GetDuration(IntPtr Obj, 
		IntPtr duration);


	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetCreateionTime")]
	public static extern Int32 PiMp4Analyzer_GetCreateionTime(IntPtr Obj, 
		IntPtr createionTime);


	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetModificationTime")]
	public static extern Int32 PiMp4Analyzer_GetModificationTime(IntPtr Obj,
		IntPtr modificationTime);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetFrameCount")]
	public static extern Int32 PiMp4Analyzer_GetFrameCount(IntPtr Obj, 
		IntPtr frameCount);


	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetFileSize")]
	public static extern Int32 PiMp4Analyzer_GetFileSize(IntPtr Obj, 
		IntPtr fileSize);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetFps")]
	public static extern Int32 PiMp4Analyzer_GetFps(IntPtr Obj, 
		IntPtr fps);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetVideoCode")]
	public static extern IntPtr PiMp4Analyzer_GetVideoCode(IntPtr Obj);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetMak")]
	public static extern IntPtr PiMp4Analyzer_GetMak(IntPtr Obj);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetMod")]
	public static extern IntPtr PiMp4Analyzer_GetMod(IntPtr Obj);

	[DllImport(dllName, EntryPoint = "PiMp4Analyzer_GetFirm")]
	public static extern IntPtr PiMp4Analyzer_GetFirm(IntPtr Obj);

	void Awake()
	{
		_rectTransfrom = gameObject.GetComponent<RectTransform>();
		// _hidePos.y is still its default zero here, so both positions sit at y 0. For an
		// offsetMax.x of 400, the panel hides at x 200 and shows at x -200, one panel width apart.
		_hidePos = new Vector2(_rectTransfrom.offsetMax.x/2,_hidePos.y);
		_showPos = new Vector2(_hidePos.x - _rectTransfrom.offsetMax.x,_hidePos.y);
		_isShow = false;
	}

	void Start()
	{
		mUnflodBtn.onClick.AddListener(OnUnflod);
		mFlodBtn.onClick.AddListener(OnFlod);
		mCopyBtn.onClick.AddListener(OnCopyParam);
	}

	void OnDestroy()
	{
		mUnflodBtn.onClick.RemoveListener(OnUnflod);
		mFlodBtn.onClick.RemoveListener(OnFlod);
		mCopyBtn.onClick.RemoveListener(OnCopyParam);
	}

	void OnEnable ()
	{
	}
	
	void OnDisable ()
	{
	}

	// Update is called once per frame
	void Update () {

		// Clears the flag that OpenVideoFile raises after opening an Mp4File.
		if (mIsFinishOpen) {
			mIsFinishOpen = false;
		}

	}

	
	void OpenVideoFile()
	{
		mMp4File = new Mp4File ();
		mMp4File.Open (mFilePath);
		mIsFinishOpen = true;

	}

	/// <summary>
	/// Formats whole seconds as HH:MM:SS with days folded into hours. For example, 3725 gives
	/// "01:02:05", 125 gives "00:02:05", and 86465 (one day, one minute, five seconds) gives
	/// "24:01:05".
	/// </summary>
	public static string ParseTimeSeconds(int duration) {
		TimeSpan span = new TimeSpan(0, 0, duration);

		int dayHours = 0;
		if (span.Days > 0) {
			dayHours = span.Days * 24;
		}

		string timeSeconds = "";
		if (span.Hours > 0)
			timeSeconds = String.Format("{0:00}", span.Hours + dayHours) + ":" + String.Format("{0:00}", span.Minutes)
				+ ":" + String.Format("{0:00}", span.Seconds);

		// These two branches cover a zero Hours component, where any day hours still have to fill
		// the hours slot.
		if (span.Hours == 0 && span.Minutes > 0) {
			timeSeconds = "00:";

			if (dayHours > 0) {
				timeSeconds =  String.Format("{0:00}", span.Hours + dayHours) + ":";
			}

			timeSeconds += String.Format("{0:00}", span.Minutes)
				+ ":" + String.Format("{0:00}", span.Seconds);
		}

		if (span.Hours == 0 && span.Minutes == 0) {
			timeSeconds = "00";
			if (dayHours > 0) {
				timeSeconds = String.Format("{0:00}", span.Hours + dayHours);
			}
			timeSeconds += ":00" + ":" + String.Format("{0:00}", span.Seconds);
		}

		return timeSeconds;
	}

	/// <summary>
	/// Shows the full stitch parameter text and swaps to the fold button.
	/// </summary>
	void OnUnflod(){
		mUnflodBtn.gameObject.SetActive(false);
		mFlodBtn.gameObject.SetActive(true);
		mStitchParam.text = Marshal.PtrToStringAnsi(PiFileInfo.getPiStitchParam(mFilePath));
	}
	
	void OnFlod(){
		mFlodBtn.gameObject.SetActive(false);

		// Empty parameters hide both toggles. Otherwise the text is cut to a per-screen width
		// (366, 549 or 732 for 720P, 2K or 4K, that is 1, 1.5 and 2 times the 720P width) and the
		// unfold button returns.
		if (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)).IsNullOrEmpty()) {
			mUnflodBtn.gameObject.SetActive(false);

		} else {
			if(MonoSingleton<AppMain>.Instance.mCurrentScreenType != AppMain.SCREENTYPE._720P){
				
				if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K){
					mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(Marshal.PtrToStringAnsi(PiFileInfo.getPiStitchParam(mFilePath)), 549,mStitchParam);
				}
			
				else if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K){
					mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(Marshal.PtrToStringAnsi(PiFileInfo.getPiStitchParam(mFilePath)), 732,mStitchParam);	
					}
			}
			else{
				mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(Marshal.PtrToStringAnsi(PiFileInfo.getPiStitchParam(mFilePath)), 366,mStitchParam);		
			}
				mUnflodBtn.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Copies the full, untruncated parameter text through Unity's TextEditor, which writes it to
	/// the system clipboard, while a toast briefly confirms the copy.
	/// </summary>
	void OnCopyParam(){
		StartCoroutine(ShowToast());
		TextEditor text2Copy = new TextEditor ();

		text2Copy.text = Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath));

		text2Copy.OnFocus ();
		text2Copy.SelectAll ();
		text2Copy.Copy ();
	}

	IEnumerator ShowToast(){

		mToast.UIShow();
		// The toast stays up for 1.3 seconds, then fades out through UIFade.
		yield return new WaitForSeconds(1.3f);
		mToast.UIHide();
	}
	

	public unsafe void ShowMenu()
	{
		// Nothing is shown when the player has no file open.
		if (HardwareInterface.PIPlayer.PiPlayerService.mInstance.mPlayerFileUrl.IsNullOrEmpty()) {
			return;
		}

		StartCoroutine(Appear());
        mLodingObj.SetActive (true);
		mScrollViewObj.SetActive (false);

		mFilePath = HardwareInterface.PIPlayer.PiPlayerService.mInstance.mPlayerFileUrl;
		
		mFileName.text = HardwareInterface.HardwareInterfaceManager.getFileNameFromAllPath (mFilePath);

		mPath.text = mFilePath;

		if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._720P){
			// The path field grows by one row per 30 characters, rounded, plus one row. A
			// 40-character path gives 40/30 ≈ 1.33, which rounds to 1, so two rows, 38 units tall
			// at 720P.
			mPath.GetComponent<RectTransform>().sizeDelta = new Vector2(198, (Convert.ToInt32(mFilePath.Length / 30f) + 1) * 19);
		}
		else if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K){
			mPath.GetComponent<RectTransform>().sizeDelta = new Vector2(300, (Convert.ToInt32(mFilePath.Length / 30f) + 1) * 33);
		}
		else if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K){
			mPath.GetComponent<RectTransform>().sizeDelta = new Vector2(400, (Convert.ToInt32(mFilePath.Length / 30f) + 1) * 48);
		}

		
		
		
		UTF8Encoding convert = new UTF8Encoding();
		// Round-trips the path through UTF-8 before it is marshalled as ANSI for the native call.
		mFilePath = convert.GetString(convert.GetBytes(mFilePath));

		mAnalyzer =new IntPtr();
		
		IntPtr pathPtr = Marshal.StringToHGlobalAnsi(mFilePath);
		// The ANSI path buffer is freed as soon as Create returns; a return value of 0 means the
		// handle is usable.
		int createRet = PiMp4Analyzer_Create(out mAnalyzer, pathPtr);
		Marshal.FreeHGlobal(pathPtr);
		if (createRet == 0) {
			uint creationTime;

			// The native getters write straight into these stack locals through their addresses,
			// which is why the method is unsafe.
			IntPtr creationTimePtr = new IntPtr((void*)&creationTime);
			PiMp4Analyzer_GetCreateionTime (mAnalyzer, creationTimePtr);

			// MP4 timestamps count seconds from 1904-01-01 UTC, and ToLocalTime treats this
			// Unspecified-kind DateTime as UTC. A stored 0 is shown as an empty field.
			DateTime date1904 = new DateTime (1904, 1, 1);

			date1904 = date1904.AddSeconds (creationTime);



			DateTime creationLocalTime = date1904.ToLocalTime ();

			if (creationTime != 0) {
				mCreatTime.text = creationLocalTime.ToString ("yyyy-MM-dd HH:mm:ss");
			} else {
				mCreatTime.text = "";
			}

			uint modificationTime;
			IntPtr modificationTimePtr = new IntPtr((void*)&modificationTime);
			PiMp4Analyzer_GetModificationTime(mAnalyzer, modificationTimePtr);

			date1904 = new DateTime (1904, 1, 1);

			date1904 = date1904.AddSeconds (modificationTime);



			DateTime modificationLocalTime = date1904.ToLocalTime ();

			if (modificationTime != 0) {
				mModifyTime.text = modificationLocalTime.ToString ("yyyy-MM-dd HH:mm:ss");
			} else {
				mModifyTime.text = "";
			}

			uint duration;

			IntPtr durationPtr = new IntPtr((void*)&duration);
			PiMp4Analyzer_GetDuration(mAnalyzer, durationPtr);

			// Duration arrives in milliseconds and is cut to whole seconds before formatting.
			mDuration.text = ParseTimeSeconds ((int)duration / 1000);
		
			IntPtr fileSizePtr;
			long fileSize;
		
			fileSizePtr = new IntPtr((void*)&fileSize);
			PiMp4Analyzer_GetFileSize (mAnalyzer, fileSizePtr);
			
			// Files above 1 GiB (1024^3 bytes) use the gigabyte formatter; smaller ones use the
			// megabyte formatter.
			if (fileSize > 1024 * 1024 * 1024) {
				mSize.text = HardwareInterface.HardwareInterfaceManager.getFileSizeInByte2G (fileSize);
			}
			else {
				mSize.text = HardwareInterface.HardwareInterfaceManager.getFileSizeInByte2M (fileSize);
			}

		
			int width, height;

			IntPtr widthPtr = new IntPtr((void*)&width);
			IntPtr heightPtr = new IntPtr((void*)&height);

			PiMp4Analyzer_GetResolution (mAnalyzer, widthPtr, heightPtr);

			mResolution.text = width+"*"+height;

			double fpsrate;
			IntPtr pfpsrate = new IntPtr((void*)&fpsrate);
			PiMp4Analyzer_GetFps (mAnalyzer, pfpsrate);


			mFps.text = fpsrate.ToString ("f2") + " fps";

			// Average bitrate is the size in mebibits divided by the duration in seconds. A
			// 104857600-byte file lasting 80000 ms gives 800 / 80 = "10.00 Mbps".
			float sizeMbit = (fileSize * 8L / 1024f / 1024f);
			float durationSeconds = duration / 1000f;

			mBitrate.text = (sizeMbit / durationSeconds).ToString ("f2") + " Mbps";

						
			// Only the codes "avc1" and "hvc1" are mapped, to H.264 and H.265; any other non-empty
			// code leaves the field as it was.
			if(!Marshal.PtrToStringAnsi (PiMp4Analyzer_GetVideoCode (mAnalyzer)).IsNullOrEmpty()){
				if (Marshal.PtrToStringAnsi (PiMp4Analyzer_GetVideoCode (mAnalyzer)) == "avc1")
					mCodeType.text = "H.264";
				else if (Marshal.PtrToStringAnsi (PiMp4Analyzer_GetVideoCode (mAnalyzer)) == "hvc1")
					mCodeType.text = "H.265";
				}
			else{
				mCodeType.text = "";
			}

			if(!Marshal.PtrToStringAnsi (PiMp4Analyzer_GetMod (mAnalyzer)).IsNullOrEmpty()){
				mMoledCamera.text = Marshal.PtrToStringAnsi (PiMp4Analyzer_GetMod (mAnalyzer));
			}else{
				mMoledCamera.text = "";
			}

			mSN.text = Marshal.PtrToStringAnsi (PiFileInfo.getDeviceSN (mFilePath));
			if(!Marshal.PtrToStringAnsi (PiMp4Analyzer_GetMak (mAnalyzer)).IsNullOrEmpty()){
				mMake.text = Marshal.PtrToStringAnsi (PiMp4Analyzer_GetMak (mAnalyzer));
			}else{
				mMake.text = "";
			}
			if(!Marshal.PtrToStringAnsi (PiMp4Analyzer_GetFirm (mAnalyzer)).IsNullOrEmpty()){
				mSoftware.text = Marshal.PtrToStringAnsi (PiMp4Analyzer_GetFirm (mAnalyzer));
			}else{
				mSoftware.text = "";
			}


			// A width exactly twice the height, such as 7680*3840, is reported as a panorama with
			// equirectangular projection; a zero width clears both fields.
			if (width > 0) {
				if ((float)width / height == 2) {
					mIsPano.text = Singleton<LocalizationConfig>.Instance.GetStringByName ("info_pano_true");
					mProjectionType.text = "equirectangular";
				} else {
					mIsPano.text = Singleton<LocalizationConfig>.Instance.GetStringByName ("info_pano_false");
					mProjectionType.text = "";
				}
			} else {
				mIsPano.text = "";
				mProjectionType.text = "";
			}
			
			string stitchFocus;
			stitchFocus = PiFileInfo.GetStitchFocus (mFilePath);

			if (!stitchFocus.IsNullOrEmpty ()) {
				// The focus string is parsed with the invariant culture, and a value of -1 is
				// shown as the localized "auto" label.
				if (Convert.ToSingle (stitchFocus, CultureInfo.InvariantCulture) == -1) {
					mStitchFocus.text = Singleton<LocalizationConfig>.Instance.GetStringByName ("info_value_auto");
				} else {
					mStitchFocus.text = stitchFocus;
				}
			} else {
				mStitchFocus.text = null;
			}

			// Uses the same per-screen truncation as OnFlod. The panel opens folded, and the copy
			// button appears only when parameters exist.
			if (!Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)).IsNullOrEmpty()) {
				
				if(MonoSingleton<AppMain>.Instance.mCurrentScreenType != AppMain.SCREENTYPE._720P){
				
					if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K){
						mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(Marshal.PtrToStringAnsi(PiFileInfo.getPiStitchParam(mFilePath)), 549,mStitchParam);
					}
			
					else if(MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K){
						mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(Marshal.PtrToStringAnsi(PiFileInfo.getPiStitchParam(mFilePath)), 732,mStitchParam);	
					}
				}
				else{
					mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(Marshal.PtrToStringAnsi(PiFileInfo.getPiStitchParam(mFilePath)), 366,mStitchParam);		
				}
				
				mUnflodBtn.gameObject.SetActive (true);
				mFlodBtn.gameObject.SetActive (false);
				mCopyBtn.gameObject.SetActive (true);
			} else {
				mStitchParam.text = null;
				mUnflodBtn.gameObject.SetActive (false);
				mFlodBtn.gameObject.SetActive (false);
				mCopyBtn.gameObject.SetActive (false);
			}

			// The handle is released once every field has been read; after this, mAnalyzer must
			// not be passed to the native getters again.
			PiMp4Analyzer_Release (mAnalyzer);

			mLodingObj.SetActive (false);
			mScrollViewObj.SetActive (true);

			// Resets the content's vertical position to 0, so each open starts from the same
			// scroll position.
			mScrollViewObj.GetComponent<ScrollRect> ().content.localPosition
				= new Vector3 (mScrollViewObj.GetComponent<ScrollRect> ().content.localPosition.x, 
				0,
				mScrollViewObj.GetComponent<ScrollRect> ().content.localPosition.z);



		} else {
		    // When Create fails, the return code is logged and a localized confirm dialog is
		    // shown; no analyzer field is refreshed and no release is made.
		    Debug.Log ("PiMp4Analyzer_Create:" + mFilePath + "###ret=" + createRet);
            PIChoiceMessageView.mInstance.ShowConfirm("file_tip_title", "open_failed_unknow", null, "app_ok_btn", null);
        }
	}

	public void HideMenu()
	{
		// Folding first restores the truncated text before the panel slides out.
		OnFlod();
		
		StartCoroutine(Disappear());
	}

	/// <summary>
	/// Both slides interpolate by elapsed time times moveSpeed, so at the default of 3 they finish
	/// in about a third of a second. Lerp clamps t at 1, so the last frame lands exactly on the
	/// target.
	/// </summary>
	IEnumerator Disappear()
	{
		_isShow = false;
		float time = Time.time;
		float timeDiff = 0f;
		while (timeDiff < 1)
		{
			timeDiff = (Time.time - time) * moveSpeed;
			_rectTransfrom.anchoredPosition = Vector2.Lerp(_showPos,_hidePos,timeDiff);
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator Appear()
	{
		float time = Time.time;
		float timeDiff = 0f;
		while (timeDiff < 1)
		{
			timeDiff = (Time.time - time) * moveSpeed;
			_rectTransfrom.anchoredPosition = Vector2.Lerp(_hidePos,_showPos,timeDiff);
			yield return new WaitForEndOfFrame();
		}	
		// _isShow turns true only after the slide-in completes, while Disappear clears it at the
		// start.
		_isShow = true;
		
	}

}
