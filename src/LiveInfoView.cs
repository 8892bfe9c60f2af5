/*
 * Runs a slide-in information panel for a live stream. Each frame it shows the decode rate. About
 * once a second it refreshes resolution, codec, bitrate, camera model, serial number,
 * stabilisation mode and GPS fields from static MultiFisheyePlayer state. That refresh also writes
 * MultiFisheyePlayer.mDirectionAngleValue, which CompassInfo reads each frame, or -1 when no valid
 * direction exists. ShowMenu and HideMenu slide the panel between two positions computed in Awake.
 * The map button opens a web map at the stream's coordinates, picking the service with the
 * IsInsideChina bounding-box test.
 */
using UnityEngine;
using System;
using System.Globalization;
using System.Collections;
using UnityEngine.UI;
using HardwareInterface;
using HardwareInterface.PIPlayer;

public class LiveInfoView : MonoBehaviour
{
    public InputField mUrlField;
    public InputField mResolution;
    public InputField mFps;
    public InputField mBitrate;
    public InputField mCodeType;
    public InputField mMoledCamera;
    public InputField mSN;
    public InputField mUnShake;
    public InputField mLat;
    public InputField mLon;
    public InputField mAlt;
    public InputField mDirectionAngle;
    public Button mOpenMapBtn;

    /// <summary>
    /// Off-screen and on-screen anchored positions fixed in Awake; both have y = 0 because
    /// _hidePos.y is still its default when read.
    /// </summary>
    Vector2 _hidePos;
    Vector2 _showPos;
    RectTransform _rectTransfrom;
    /// <summary>
    /// Set false as soon as hiding starts but true only after the slide-in finishes, so it reads
    /// false during an appear animation.
    /// </summary>
    [HideInInspector]
    public bool _isShow;

    /// <summary>
    /// Scales animation time: a slide lasts 1/moveSpeed seconds, about 0.33 s at the default 3.
    /// </summary>
    public float moveSpeed = 3f;

    // Use this for initialization
    void Awake()
    {
        _rectTransfrom = this.gameObject.GetComponent<RectTransform>();
        // Positions derive from the rect's right offset, e.g. offsetMax.x = 400 gives a hide x of
        // 200 and a show x of 200 - 400 = -200.
        _hidePos = new Vector2(_rectTransfrom.offsetMax.x / 2, _hidePos.y);
        _showPos = new Vector2(_hidePos.x - _rectTransfrom.offsetMax.x, _hidePos.y);
        _isShow = false;
    }
    void Start()
    {
        mOpenMapBtn.onClick.AddListener(OnOpenMap);
    }
    void OnDestroy()
    {
        // Removes the same handler added in Start, so the button keeps no listener pointing at a
        // destroyed panel.
        mOpenMapBtn.onClick.RemoveListener(OnOpenMap);
    }
    void OnEnable()
    {
    }
    /// <summary>
    /// Time of the last full refresh; it starts at 0, so the first refresh happens once Time.time
    /// passes 1 second.
    /// </summary>
    float mLastRefreshFpsTime;
    void Update()
    {
        // The frame rate text updates every frame, outside the one-second throttle below.
        mFps.text = string.Format("{0} fps", PlayerView.mInstance.mDecodeFps);
        if (Time.time - mLastRefreshFpsTime > 1)
        {
            mLastRefreshFpsTime = Time.time;
            //刷新界面参数
            mResolution.text = string.Format("{0}*{1}", MultiFisheyePlayer.mWidth, MultiFisheyePlayer.mHeight);
            //获取解码信息
            mCodeType.text = MultiFisheyePlayer.GetCurrentVideoCodeType();
            // Multiplies by 8 and divides by 1,000,000, treating the value as bytes per second and
            // showing megabits, e.g. 1,250,000 gives "10.00 Mbps".
            mBitrate.text = string.Format("{0:F2} Mbps", (MultiFisheyePlayer.GetCurrentStreamBitrate() * 8 / 1000000f));
            try
            {
                if (!MultiFisheyePlayer.mSN.IsNullOrEmpty())
                {
                    // Only the first character of the serial number selects the model label; an
                    // unrecognised prefix or an empty serial clears the field.
                    string snPrefix = MultiFisheyePlayer.mSN.Substring(0, 1);
                    switch (snPrefix)
                    {
                        case "P":
                            mMoledCamera.text = "Pilot Era";
                            break;
                        case "O":
                            mMoledCamera.text = "Pilot One";
                            break;
                        case "S":
                            mMoledCamera.text = "Pilot One EE";
                            break;
                        case "F":
                            mMoledCamera.text = "Pilot Lock";
                            break;
                        case "T":
                            mMoledCamera.text = "Pilot Insight";
                            break;
                        default:
                            mMoledCamera.text = "";
                            break;
                    }
                }
                else
                {
                    mMoledCamera.text = "";
                }
                
            } catch(Exception e)
            {
                // A failure here is only logged; the model field keeps whatever it showed before.
                Debug.Log("get sn error:"+e.ToString());
            }

            mSN.text = MultiFisheyePlayer.mSN;
            // Stabilisation mode picks the direction source: mode 2 uses the initial direction,
            // every other mode the current one; only values above -1 and below 360 are kept,
            // anything else stores -1.
            if (MultiFisheyePlayer.mUnShake == 0 || MultiFisheyePlayer.mUnShake == 1)
            {
                mUnShake.text = Singleton<LocalizationConfig>.Instance.GetStringByName("info_stream_unshake_off");
                if (MultiFisheyePlayer.mCurrentDirectionAngle > -1 && MultiFisheyePlayer.mCurrentDirectionAngle < 360)
                {
                    MultiFisheyePlayer.mDirectionAngleValue = MultiFisheyePlayer.mCurrentDirectionAngle;
                }
                else {
                    MultiFisheyePlayer.mDirectionAngleValue = -1;
                }
            }
            else if (MultiFisheyePlayer.mUnShake == 2)
            {
                mUnShake.text = Singleton<LocalizationConfig>.Instance.GetStringByName("info_stream_unshake_on_fix");
                if (MultiFisheyePlayer.mInitDirectionAngle > -1 && MultiFisheyePlayer.mInitDirectionAngle < 360)
                {
                    MultiFisheyePlayer.mDirectionAngleValue = MultiFisheyePlayer.mInitDirectionAngle;
                }
                else {
                    MultiFisheyePlayer.mDirectionAngleValue = -1;
                }
            }
            else if (MultiFisheyePlayer.mUnShake == 3)
            {
                mUnShake.text = Singleton<LocalizationConfig>.Instance.GetStringByName("info_stream_unshake_on_follow");
                if (MultiFisheyePlayer.mCurrentDirectionAngle > -1 && MultiFisheyePlayer.mCurrentDirectionAngle < 360)
                {
                    MultiFisheyePlayer.mDirectionAngleValue = MultiFisheyePlayer.mCurrentDirectionAngle;
                }
                else {
                    MultiFisheyePlayer.mDirectionAngleValue = -1;
                }
            }
            else {
                mUnShake.text = "";
                if (MultiFisheyePlayer.mCurrentDirectionAngle > -1 && MultiFisheyePlayer.mCurrentDirectionAngle < 360)
                {
                    MultiFisheyePlayer.mDirectionAngleValue = MultiFisheyePlayer.mCurrentDirectionAngle;
                }
                else {
                    MultiFisheyePlayer.mDirectionAngleValue = -1;
                }
            }
            
            // float.MinValue marks a missing coordinate; latitude can show the map button and the
            // longitude check below can hide it again, so the button stays visible only when both
            // are present.
            if (MultiFisheyePlayer.mLat > float.MinValue)
            {
                mLat.text = MultiFisheyePlayer.mLat.ToString("f6") + "°";
                mOpenMapBtn.gameObject.SetActive(true);
            }
            else {
                mLat.text = "";
                mOpenMapBtn.gameObject.SetActive(false);
            }
            if (MultiFisheyePlayer.mLon > float.MinValue)
            {
                mLon.text = MultiFisheyePlayer.mLon.ToString("f6") + "°";
            }
            else {
                mLon.text = "";
                mOpenMapBtn.gameObject.SetActive(false);
            }
            if (MultiFisheyePlayer.mAlt > float.MinValue)
            {
                // One decimal place with a metre suffix, e.g. 12.34 shows "12.3 m".
                mAlt.text = MultiFisheyePlayer.mAlt.ToString("f1") + " m";
            }
            else {
                mAlt.text = "";
            }
            // Runs after the mode switch, so an out-of-range current direction forces -1 even in
            // mode 2, e.g. initial 120 with current 400 ends as -1.
            if (MultiFisheyePlayer.mCurrentDirectionAngle > -1 && MultiFisheyePlayer.mCurrentDirectionAngle < 360)
            {
                mDirectionAngle.text = MultiFisheyePlayer.mCurrentDirectionAngle.ToString() + "°";
            }
            else {
                mDirectionAngle.text = "";
                MultiFisheyePlayer.mDirectionAngleValue = -1;
            }
        }
    }

    public void ShowMenu()
    {
        // Does nothing until a file URL has been set; the URL text is written in the same frame
        // the slide starts.
        if (PiPlayerService.mInstance.mPlayerFileUrl.IsNullOrEmpty())
            return;
        StartCoroutine(Appear());
        mUrlField.text = PiPlayerService.mInstance.mPlayerFileUrl;
    }

    public void HideMenu()
    {
        StartCoroutine(Disappear());

    }

    IEnumerator Disappear()
    {
        _isShow = false;
        float time = Time.time;
        var timeDiff = 0f;
        while (timeDiff < 1f)
        {
            timeDiff = (Time.time - time) * moveSpeed;
            // Vector2.Lerp clamps its factor to [0, 1], so the final step, once timeDiff reaches
            // 1, lands exactly on the target.
            _rectTransfrom.anchoredPosition = Vector2.Lerp(_showPos, _hidePos, timeDiff);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator Appear()
    {
        float time = Time.time;
        var timeDiff = 0f;
        while (timeDiff < 1f)
        {
            timeDiff = (Time.time - time) * moveSpeed;
            _rectTransfrom.anchoredPosition = Vector2.Lerp(_hidePos, _showPos, timeDiff);
            yield return new WaitForEndOfFrame();
        }
        _isShow = true;
    }

    private void OnOpenMap()
    {
        string url = "";
        // The coordinates choose the map service; the first URL lists longitude before latitude
        // and the second latitude before longitude, both with invariant-culture decimals.
        if (IsInsideChina(new GeoCoordinate(MultiFisheyePlayer.mLon, MultiFisheyePlayer.mLat)))
        {
            url = "https://uri.amap.com/marker?position="+MultiFisheyePlayer.mLon.ToString(CultureInfo.InvariantCulture)+","+ MultiFisheyePlayer.mLat.ToString(CultureInfo.InvariantCulture);
        }
        else
        {
            url = "https://www.google.com/maps/place/" + MultiFisheyePlayer.mLat.ToString(CultureInfo.InvariantCulture) + "," + MultiFisheyePlayer.mLon.ToString(CultureInfo.InvariantCulture);
        }
        Application.OpenURL(url);
    }

    public class GeoCoordinate
    {
        public double Longitude;
        public double Latitude;

        /// <summary>
        /// Takes longitude first, unlike Rectangle, whose constructor takes latitude first.
        /// </summary>
        public GeoCoordinate(double lon, double lat)
        {
            Longitude = lon;
            Latitude = lat;
        }
    }

    class Rectangle
    {
        public double West;
        public double North;
        public double East;
        public double South;
        public Rectangle(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            // Corners may come in any order; min and max sort them into west/east and south/north,
            // and the values pass through float on the way.
            West = Mathf.Min((float)longitude1, (float)longitude2);
            North = Mathf.Max((float)latitude1, (float)latitude2);
            East = Mathf.Max((float)longitude1, (float)longitude2);
            South = Mathf.Min((float)latitude1, (float)latitude2);
        }
    }
    /// <summary>
    /// Boxes counted as inside, each given as two latitude/longitude corner pairs.
    /// </summary>
    private static Rectangle[] region = new Rectangle[] {
        new Rectangle(49.2204,79.4462,42.8899,96.33),
        new Rectangle(54.1415,109.6872,39.3742,135.0002),
        new Rectangle(42.8899,73.1246,29.5297,124.143255),
        new Rectangle(29.5297,82.9684,26.7186,97.0352),
        new Rectangle(29.5297,97.0253,20.414096,124.367395),
        new Rectangle(20.414096,107.975793,17.871542,111.744104)
    };
    /// <summary>
    /// Boxes carved back out of any region box they overlap.
    /// </summary>
    private static Rectangle[] exclude = new Rectangle[] {
        new Rectangle(22.284,101.8652,20.0988,106.665),
        new Rectangle(21.5422,106.4525,20.4878,108.051),
        new Rectangle(55.8175,109.0323,50.3257,119.127),
        new Rectangle(55.8175,127.4568,49.5574,137.0227),
        new Rectangle(44.8922,131.2662,42.5692,137.0227)
    };
    /// <summary>
    /// The first region box containing the point decides: the point is outside if it also lies in
    /// any exclude box and inside otherwise; a point in no region box is outside.
    /// </summary>
    public static bool IsInsideChina(GeoCoordinate pos)
    {
        for (int i = 0; i < region.Length; ++i)
        {
            if (InRectangle(region[i], pos))
            {
                for (int j = 0; j < exclude.Length; ++j)
                {
                    if (InRectangle(exclude[j], pos))
                    {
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
        // Every comparison is inclusive, so points on a box edge count as inside it.
        return rect.West <= pos.Longitude &&
            rect.East >= pos.Longitude &&
            rect.North >= pos.Latitude &&
            rect.South <= pos.Latitude;
    }
}
