/*
 * Shows a sliding info panel for the file that is currently open in the player. ShowMenu starts
 * the slide-in, shows the loading object and runs OpenPhotoFile on a worker thread. That thread
 * parses the file with ExifReader into jpi and then sets mIsFinishOpen. On the main thread, Update
 * sees the flag, clears it and calls GetPhotoInfo, which fills the fields from jpi and the native
 * PiFileInfo queries and then swaps the loading object for the scroll view. The stitch-parameter
 * text starts cut to a per-screen-type limit, the fold buttons switch it between cut and full, and
 * the map button opens a web map chosen by IsInsideChina.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using ExifLib;
using HardwareInterface;
using HardwareInterface.PIPlayer;
using UnityEngine;
using UnityEngine.UI;

public class PhotoInfoView : MonoBehaviour
{
	private string mFilePath;
	public GameObject mScrollViewObj;
	public GameObject mLodingObj;
	public Button mUnflodBtn;
	public Button mFlodBtn;
	public Button mCopyBtn;
	public InputField mFileName;
	public InputField mPath;
	public InputField mCreatTime;
	public InputField mModifyTime;
	public InputField mResolution;
	public InputField mSize;
	public InputField mMoledCamera;
	public InputField mSN;
	public InputField mMake;
	public InputField mSoftware;
	public InputField mArtist;
	public InputField mLatitude;
	public InputField mLongitude;
	public InputField mAltitude;
	public Button mOpenMapBtn;
	public InputField mDirection;
	public InputField mIsPano;
	public InputField mProjectionType;
	public InputField mAutoLevel;
	public InputField mStitchFocus;
	public InputField mStitchAlgos;
	public Text mStitchParam;
	public InputField mEV;
	public InputField mISO;
	public InputField mFocalLength;
	public InputField mFNumber;
	public InputField mExposureTime;
	public InputField mWB;
	/// <summary>
	/// A new worker thread is created and started on every ShowMenu call. Earlier threads are not
	/// awaited.
	/// </summary>
	Thread mThread;
	/// <summary>
	/// Set once in Awake. These are the anchored positions that Disappear and Appear interpolate
	/// between.
	/// </summary>
	Vector2 _hidePos;
	Vector2 _showPos;
	RectTransform _rectTransfrom;
	/// <summary>
	/// Signed decimal degrees written by GetPhotoInfo and read by OnOpenMap. A file without GPS
	/// leaves the previous value, but the map button is then hidden.
	/// </summary>
	double mLatitudeValue = 0.0;
	double mLongitudeValue = 0.0;
	/// <summary>
	/// Multiplies elapsed seconds. A slide ends when the product reaches 1, so the default of 3
	/// takes about a third of a second.
	/// </summary>
	public float moveSpeed = 3f;
	[HideInInspector]
	public bool _isShow = false;	//当前界面是否显示
	/// <summary>
	/// Takes two corners in latitude-first pairs and sorts each axis with min and max, so the
	/// corners may be given in either order. For example, (49.2204, 79.4462, 42.8899, 96.33) gives
	/// West 79.4462, East 96.33, North 49.2204 and South 42.8899.
	/// </summary>
	private class Rectangle{
		public double West;
		public double North;
		public double East;
		public double South;
		
		public Rectangle(double latitude1, double longitude1, double latitude2, double longitude2)
		{
			West = Mathf.Min((float)longitude1, (float)longitude2);
			North = Mathf.Max((float)latitude1, (float)latitude2);
			East = Mathf.Max((float)longitude1, (float)longitude2);
			South = Mathf.Min((float)latitude1, (float)latitude2);
		}
	}
	/// <summary>
	/// A point must fall inside at least one of these rectangles for IsInsideChina to return true.
	/// </summary>
	private static Rectangle[] region = new Rectangle[]
	{
		new Rectangle(49.2204, 79.4462, 42.8899, 96.33),
		new Rectangle(54.1415, 109.6872, 39.3742, 135.0002),
		new Rectangle(42.8899, 73.1246, 29.5297, 124.143255),
		new Rectangle(29.5297, 82.9684, 26.7186, 97.0352),
		new Rectangle(29.5297, 97.0253, 20.414096, 124.367395),
		new Rectangle(20.414096, 107.975793, 17.871542, 111.744104)
	};

	/// <summary>
	/// A point inside any of these rectangles is rejected even when it also lies inside a region
	/// rectangle.
	/// </summary>
	private static Rectangle[] exclude = new Rectangle[]
	{
		new Rectangle(22.284, 101.8652, 20.0988, 106.665),
		new Rectangle(21.5422, 106.4525, 20.4878, 108.051),
		new Rectangle(55.8175, 109.0323, 50.3257, 119.127),
		new Rectangle(55.8175, 127.4568, 49.5574, 137.0227),
		new Rectangle(44.8922, 131.2662, 42.5692, 137.0227)
	};
	public class GeoCoordinate
	{
		public double Longitude;
		public double Latitude;
		
		/// <summary>
		/// The constructor takes longitude first, unlike Rectangle, which takes latitude first.
		/// </summary>
		public GeoCoordinate(double lon, double lat)
		{
			Longitude = lon;
			Latitude = lat;
		}
	}
	/// <summary>
	/// Written by the worker thread in OpenPhotoFile and read on the main thread only after
	/// mIsFinishOpen is seen.
	/// </summary>
	private JpegInfo jpi;
	public UIFade mToast;
	/// <summary>
	/// Hands the result over from the worker thread to Update. It is set last in OpenPhotoFile, so
	/// jpi is filled before the flag is read.
	/// </summary>
	private bool mIsFinishOpen = false;

	void Awake(){
		_rectTransfrom = gameObject.GetComponent<RectTransform>();
		// _hidePos.y is still its default of 0 when read here, so both positions have y 0. For
		// example, offsetMax.x 400 gives a hide x of 200 and a show x of -200.
		_hidePos = new Vector2(_rectTransfrom.offsetMax.x/2, _hidePos.y);
		_showPos = new Vector2(_hidePos.x - _rectTransfrom.offsetMax.x, _hidePos.y);
		_isShow = false;
	}
	// Use this for initialization
	void Start ()
	{
		mUnflodBtn.onClick.AddListener(OnUnflod);
		mFlodBtn.onClick.AddListener(OnFlod);
		mCopyBtn.onClick.AddListener(OnCopyParam);
		mOpenMapBtn.onClick.AddListener(OnOpenMap);
	}

	void OnDestroy(){
		mUnflodBtn.onClick.RemoveListener(OnUnflod);
		mFlodBtn.onClick.RemoveListener(OnFlod);
		mCopyBtn.onClick.RemoveListener(OnCopyParam);
		mOpenMapBtn.onClick.RemoveListener(OnOpenMap);
	}

	void OnEnable(){}

	void OnDisable(){}

	// Update is called once per frame
	void Update ()
	{
		if (mIsFinishOpen) {
			// The flag is cleared first, so each finished parse fills the fields exactly once.
			mIsFinishOpen = false;
			GetPhotoInfo ();
		}
	}

	private void OpenPhotoFile()
	{
		// Runs on the worker thread, so it touches only the file and jpi and leaves the UI to
		// Update. If reading or parsing throws, the flag is never set and the panel keeps showing
		// the loading object.
		FileStream file=new FileStream(mFilePath, FileMode.Open, FileAccess.Read);
		BinaryReader  mBufReader= new BinaryReader(file);
		// The whole file is read into memory in a single call, with its length cast to int.
		byte[] imageData = mBufReader.ReadBytes((int)file.Length);
		jpi=ExifReader.ReadJpeg(imageData,HardwareInterfaceManager.getFileNameFromAllPath(mFilePath));
		file.Dispose();
		mIsFinishOpen = true;
	}

	private void GetPhotoInfo(){
		// DateTime.MinValue marks a missing date, which is shown as blank.
		if (jpi.DateTimeOriginal != DateTime.MinValue) {
			mCreatTime.text = string.Format("{0:yyyy-MM-dd HH:mm:ss}",jpi.DateTimeOriginal);
		} else {
			mCreatTime.text = "";
		}

		if (jpi.DateTimeModify != DateTime.MinValue) {
			mModifyTime.text = string.Format("{0:yyyy-MM-dd HH:mm:ss}",jpi.DateTimeModify);
		} else {
			mModifyTime.text = "";
		}
		if (jpi.Width == 0 || jpi.Height == 0) {
			// When either dimension is 0, the stored FileWidth and FileHeight are used instead.
			// Each defaults to 0, giving "0*0" if neither was saved.
			mResolution.text = PlayerPrefs.GetInt ("FileWidth", 0) + "*" + PlayerPrefs.GetInt ("FileHeight", 0);
		} else {
			mResolution.text = jpi.Width.ToString()+ "*" + jpi.Height.ToString();
		}
		mSize.text = HardwareInterfaceManager.getFileSizeInByte2M(jpi.FileSize);
		mMoledCamera.text = jpi.Model;
		// The serial comes from the native library as an ANSI string pointer and is converted
		// here.
		mSN.text = Marshal.PtrToStringAnsi (PiFileInfo.getDeviceSN (mFilePath));
		mMake.text = jpi.Make;
		mSoftware.text = jpi.Software;
		mArtist.text = jpi.Artist;

		if (jpi.GpsLatitudeRef != ExifGpsLatitudeRef.Null) {
			double latitudeDegrees = jpi.GpsLatitude[0];
			double latitudeMinutes = jpi.GpsLatitude[1];
			double latitudeSeconds = jpi.GpsLatitude[2];
			// Converts degrees, minutes and seconds to decimal degrees. For example, 31, 12 and 36
			// give 31 + 0.2 + 0.01 = 31.21, which becomes -31.21 for South.
			mLatitudeValue = latitudeDegrees + (latitudeMinutes / 60)  + (latitudeSeconds / 3600);
			if(jpi.GpsLatitudeRef == ExifGpsLatitudeRef.South){
				mLatitudeValue = -mLatitudeValue;
			}
			mLatitude.text = mLatitudeValue.ToString("f6") + "°";
		} else {
			mLatitude.text = "";
		}
		if (jpi.GpsLongitudeRef != ExifGpsLongitudeRef.Null) {
			double LongitudeDegrees = jpi.GpsLongitude[0];
			double LongitudeMinutes = jpi.GpsLongitude[1];
			double LongitudeSeconds = jpi.GpsLongitude[2];
			mLongitudeValue = LongitudeDegrees + (LongitudeMinutes / 60)  + (LongitudeSeconds / 3600);
			if(jpi.GpsLongitudeRef == ExifGpsLongitudeRef.West){
				mLongitudeValue = -mLongitudeValue;
			}
			mLongitude.text = mLongitudeValue.ToString("f6") + "°";
		} else {
			mLongitude.text = "";
		}
		// The map link needs both coordinates, so the button is shown only when both references
		// are present.
		if (jpi.GpsLongitudeRef != ExifGpsLongitudeRef.Null && jpi.GpsLatitudeRef != ExifGpsLatitudeRef.Null) {
			mOpenMapBtn.gameObject.SetActive (true);
		} else {
			mOpenMapBtn.gameObject.SetActive (false);
		}
		if (jpi.GpsLongitudeRef != ExifGpsLongitudeRef.Null) {
			mAltitude.text = jpi.GpsAltitude.ToString() + " m";
		} else {
			mAltitude.text = "";
		}

		// The native heading is queried twice: once to test it and once to display it.
		if (!StringExtension.IsNullOrEmpty (Marshal.PtrToStringAnsi (PiFileInfo.getHeading (mFilePath)))) {
			mDirection.text = Marshal.PtrToStringAnsi (PiFileInfo.getHeading (mFilePath)) + "°";
		} else {
			mDirection.text = "";
		}
		// Only an exact 2:1 picture counts; a zero height gives no ratio of 2.
		if (jpi.Width > 0) {
			mIsPano.text = (float)jpi.Width / jpi.Height == 2 ? 
						Singleton<LocalizationConfig>.Instance.GetStringByName ("info_pano_true") : 
						Singleton<LocalizationConfig>.Instance.GetStringByName ("info_pano_false");
		}
		if (jpi.Width > 0) {
			if ((float)jpi.Width / jpi.Height == 2) {
				mProjectionType.text = "equirectangular";
			} else {
				mProjectionType.text = "";
			}
		} else {
			mProjectionType.text = "";
		}
		mAutoLevel.text = PiFileInfo.GetAutoLevel (mFilePath);
		string focus = PiFileInfo.GetStitchFocus (mFilePath);
		// An empty focus value leaves the field null instead of running the numeric check.
		if (!StringExtension.IsNullOrEmpty (focus)) {
			// A value of -1 is shown as the localized auto text. The value has dot decimals, read
			// in the invariant culture; Convert.ToSingle throws FormatException on non-numeric text.
			if (Convert.ToSingle (focus, CultureInfo.InvariantCulture) == -1) {
				mStitchFocus.text = Singleton<LocalizationConfig>.Instance.GetStringByName ("info_value_auto");
			} else {
				mStitchFocus.text = focus;
			}
		} else {
			mStitchFocus.text = null;
		}
		// When stitch parameters exist, the text starts cut, so Unfold and Copy are shown and Fold
		// is hidden. Without them, all three buttons are hidden and both texts are cleared.
		if (!StringExtension.IsNullOrEmpty (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)))) {
			if (PiFileInfo.getUseOpticalFlow (mFilePath)) {
				mStitchAlgos.text = Singleton<LocalizationConfig>.Instance.GetStringByName ("info_stitch_algos_opt");
			} else {
				mStitchAlgos.text = Singleton<LocalizationConfig>.Instance.GetStringByName ("info_stitch_algos_rt");
			}
			// The limits 366, 549 and 732 go to StripLengthWithSuffix for the 1K, 2K and 4K screen
			// types. Any other type leaves the previous text in place.
			if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._1K) {
				mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)), 366,mStitchParam);
			} else if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K) {
				mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)), 549,mStitchParam);
			} else if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K) {
				mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)), 732,mStitchParam);
			}
			mUnflodBtn.gameObject.SetActive (true);
			mFlodBtn.gameObject.SetActive (false);
			mCopyBtn.gameObject.SetActive (true);
		} else {
			mStitchAlgos.text = null;
			mStitchParam.text = null;
			mUnflodBtn.gameObject.SetActive (false);
			mFlodBtn.gameObject.SetActive (false);
			mCopyBtn.gameObject.SetActive (false);
		}
		mEV.text = jpi.EV.ToString();
		// ISO, FNumber and ExposureTime show a blank field for 0. ExposureTime also needs the
		// check because its reciprocal is displayed.
		if (jpi.ISO != 0) {
			mISO.text = jpi.ISO.ToString();
		} else {
			mISO.text = "";
		}
		mFocalLength.text = jpi.FocalLength.ToString() + " mm";
		if (jpi.FNumber != 0) {
			mFNumber.text = string.Format("f/{0}", jpi.FNumber.ToString());
		} else {
			mFNumber.text = "";
		}
		if (jpi.ExposureTime != 0) {
			mExposureTime.text = "1/" + (1 / jpi.ExposureTime);
		} else {
			mExposureTime.text = "";
		}
		// WhiteBalance.Null means the tag is absent. Any other value is shown by its enum name.
		if (jpi.WB == WhiteBalance.Null) {
			mWB.text = "";
		} else {
			mWB.text = jpi.WB.ToString();
		}
		mLodingObj.SetActive (false);
		mScrollViewObj.SetActive (true);
		// Resets the scroll content's y to 0, so each newly shown file starts at the top of the
		// list.
		mScrollViewObj.GetComponent<ScrollRect>().content.localPosition = new Vector3(mScrollViewObj.GetComponent<ScrollRect>().content.localPosition.x,0,mScrollViewObj.GetComponent<ScrollRect>().content.localPosition.z);
	}

	private void OnUnflod(){
		mUnflodBtn.gameObject.SetActive (false);
		mFlodBtn.gameObject.SetActive (true);
		// Shows the full native parameter text, with no length limit.
		mStitchParam.text = Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath));
	}

	public void ShowMenu(){
		// With no file URL in the player, nothing happens: no slide, no loading object and no
		// thread.
		if (StringExtension.IsNullOrEmpty (PiPlayerService.mInstance.mPlayerFileUrl)) {
			return;
		}
		StartCoroutine (Appear ());
		mLodingObj.SetActive(true);
		mScrollViewObj.SetActive (false);
		mFilePath = PiPlayerService.mInstance.mPlayerFileUrl;
		mFileName.text = HardwareInterfaceManager.getFileNameFromAllPath(mFilePath);
		mPath.text = mFilePath;		
		if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._1K) {
			// The field's height grows one line per roughly 30 path characters. Convert.ToInt32
			// rounds half to even, so a 45-character path gives 1.5, which rounds to 2, plus 1
			// gives 3 lines. On 1K that is 3 × 19 = 57.
			mPath.GetComponent<RectTransform>().sizeDelta = new Vector2(198f,(Convert.ToInt32(mFilePath.Length/30f) + 1)*19);
		} else if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K) {
			mPath.GetComponent<RectTransform>().sizeDelta = new Vector2(300f,(Convert.ToInt32(mFilePath.Length/30f) + 1)*33);
		} else if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K) {
			mPath.GetComponent<RectTransform>().sizeDelta = new Vector2(400f,(Convert.ToInt32(mFilePath.Length/30f) + 1)*48);
		}
		mThread = new System.Threading.Thread(OpenPhotoFile);                                                               
		mThread.Start();	
	}

	public void HideMenu(){
		// Folds the parameter text back first, so the next ShowMenu does not start with an Unfold
		// state left over.
		OnFlod ();
		StartCoroutine (Disappear ());
	}

	/// <summary>
	/// Shared by the Fold button and HideMenu. It re-cuts the text with the same limits
	/// GetPhotoInfo uses, and shows Unfold only when parameters exist.
	/// </summary>
	private void OnFlod(){
		mFlodBtn.gameObject.SetActive (false);

		if (!StringExtension.IsNullOrEmpty (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)))) {
			if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._1K) {
				mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)), 366,mStitchParam);
			} else if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._2K) {
				mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)), 549,mStitchParam);
			} else if (MonoSingleton<AppMain>.Instance.mCurrentScreenType == AppMain.SCREENTYPE._4K) {
				mStitchParam.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix (Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath)), 732,mStitchParam);
			} 
			mUnflodBtn.gameObject.SetActive (true);
		} else {
			mUnflodBtn.gameObject.SetActive (false);
		}
	}

	private void OnCopyParam(){
		StartCoroutine (ShowToast ());
		// Puts the full parameter text in a TextEditor, selects all of it and copies it to the
		// system clipboard. ShowToast shows the toast for 1.3 seconds alongside this.
		TextEditor te = new TextEditor ();
		te.text = Marshal.PtrToStringAnsi (PiFileInfo.getPiStitchParam (mFilePath));
		te.OnFocus ();
		te.SelectAll ();
		te.Copy ();
	}

	IEnumerator ShowToast(){
		mToast.UIShow ();
		yield return new WaitForSeconds (1.3f);
		mToast.UIHide ();
	}

	private void OnOpenMap()
	{
		// The coordinates are formatted with the invariant culture, so decimals always use a dot
		// and do not clash with the comma separator. The first link puts longitude first and the
		// second puts latitude first.
		string url = "";
		if (IsInsideChina(new GeoCoordinate(mLongitudeValue,mLatitudeValue))) {
			Debug.Log("InsideChina");
			url = "https://uri.amap.com/marker?position=" + mLongitudeValue.ToString(CultureInfo.InvariantCulture) + ","+mLatitudeValue.ToString(CultureInfo.InvariantCulture);	
		} else {
			Debug.Log("Not InsideChina");
			url = "https://www.google.com/maps/place/"+"" + mLatitudeValue.ToString(CultureInfo.InvariantCulture) + ","+ mLongitudeValue.ToString(CultureInfo.InvariantCulture);
		}
		Application.OpenURL (url);
	}

	/// <summary>
	/// The first region rectangle that contains the point decides the result: any exclude hit then
	/// gives false, otherwise true. A point in no region gives false.
	/// </summary>
	public static bool IsInsideChina(GeoCoordinate pos)
	{
		for (int i = 0; i < region.Length; i++) {
			if (InRectangle(region[i], pos)) {
				for (int j = 0; j < exclude.Length; j++) {
					if (InRectangle(exclude[j], pos)) {
						return false;
					}
				}
				return true;
			}
		}
		return false;
	}
	
	private static bool InRectangle(Rectangle rect, GeoCoordinate pos)
	{
		// All four bounds are inclusive, so a point exactly on an edge counts as inside.
		return (rect.West <= pos.Longitude
		        && rect.East >= pos.Longitude
		        && rect.North >= pos.Latitude
		        && rect.South <= pos.Latitude);
	}

	IEnumerator Disappear()
	{
		// _isShow is cleared as soon as the slide-out starts, while Appear sets it only after the
		// slide-in ends.
		_isShow = false;
		float time = Time.time;
		float timeDiff = 0;
		while (timeDiff < 1)
		{
			timeDiff = (Time.time-time) * moveSpeed;
			
			// Vector2.Lerp clamps its factor to 1, so the last frame lands exactly on the target
			// even when timeDiff overshoots.
			_rectTransfrom.anchoredPosition = Vector2.Lerp(_showPos, _hidePos, timeDiff);
			yield return new WaitForEndOfFrame();
		}
	}
	
	IEnumerator Appear()
	{
		float time = Time.time;
		float timeDiff = 0;
		while (timeDiff < 1)
		{
			timeDiff = (Time.time-time) * moveSpeed;
			
			_rectTransfrom.anchoredPosition = Vector2.Lerp(_hidePos, _showPos, timeDiff);
			yield return new WaitForEndOfFrame();
		}
		_isShow = true;
	}
}
