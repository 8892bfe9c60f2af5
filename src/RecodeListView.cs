/*
 * Builds scrollable lists of saved links from a JSON LinkInfos string. RecodeListView fills itself
 * on every enable from PiToolsManager.ReadLinkData and sorts each link into a stream, photo or
 * video row. RtmpLinkListView is filled from outside through its static mInstance and lists only
 * stream and web links. Both clone a template RecodeItem under ContentTrans and destroy earlier
 * clones before rebuilding. Each row's label is shortened by a per-screen-type limit and its icon
 * is picked from the row's mListIcon.
 */
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HardwareInterface;

public class RecodeListView : MonoBehaviour
{
    public Transform ContentTrans;
    public RecodeItem RecodeListItem;
    public GameObject mEmptyText;
    /// <summary>
    /// Extensions are searched for as substrings of these slash-separated lists.
    /// </summary>
    private const string PHOTO = "jpg/jpeg/png";
    private const string VIDEO = "mp4/mov/mkv/m4v";
    private AppMain.SCREENTYPE mCurrentScreenType;
    private void Awake()
    {
        // Read once, so a screen-type change after Awake is not picked up.
        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
        // Stays visible until FillListView processes a link.
        this.mEmptyText.SetActive(true);
    }
    private void OnEnable()
    {
        FillListView(MonoSingleton<PiToolsManager>.Instance.ReadLinkData());
    }
    /// <summary>
    /// 填充数据
    /// </summary>
    /// <param name="itemStr"></param>
    private void FillListView(string itemStr)
    {
        // Null or empty data returns early and leaves the current rows in place.
        if (itemStr.IsNullOrEmpty())
            return;
        // Old clones are destroyed before the new rows are built.
        for (int j = 0; j < mLinkListItemObjs.Count; ++j)
        {
            //销毁全部数据
            Destroy(mLinkListItemObjs[j]);
            if (j < mBarPrebabObjs.Count)
                Destroy(mBarPrebabObjs[j]);
        }
        // Parsed with Unity's JsonUtility, so the text must match the LinkInfos fields.
        PiToolsManager.LinkInfos linkInfos = JsonUtility.FromJson<PiToolsManager.LinkInfos>(itemStr);
        foreach (PiToolsManager.LinkInfo link in linkInfos.infos)
        {
            RecodeItem item = CreatItem();
            item.RecodeID = link.id;
            // A scheme anywhere in the url marks a stream or web link; the url is kept as is and
            // icon 0 is used.
            if (link.url.Contains("rtmp://") || link.url.Contains("rtmps://") || link.url.Contains("rtsp://") || link.url.Contains("http://") || link.url.Contains("https://"))
            {
                item.RecodeValue = link.url;
                // The three screen types get limits 388, 590 and 790; any other type leaves the
                // prefab's label text.
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 388, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 590, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 790, item.mUrl);
                }
                item.mIcon.sprite = item.mListIcon[0];
            }
            else if (PHOTO.Contains(HardwareInterfaceManager.getExtensionName(link.url.ToLower())))
            {
                // An extension found in "jpg/jpeg/png" keeps the url unchanged and gets icon 1.
                item.RecodeValue = link.url;
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 388, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 590, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 790, item.mUrl);
                }
                item.mIcon.sprite = item.mListIcon[1];
            }
            else if (VIDEO.Contains(HardwareInterfaceManager.getExtensionName(link.url.ToLower())))
            {
                string filePath = link.url.Substring("file://".Length);
                item.RecodeValue = filePath;
                link.url = filePath;
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 388, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 590, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 790, item.mUrl);
                }
                // Icon 2 marks local video.
                item.mIcon.sprite = item.mListIcon[2];
            }
            // Runs for every parsed link, including ones that matched no branch and got a blank
            // row.
            this.mEmptyText.SetActive(false);
        }
    }
    private List<GameObject> mLinkListItemObjs = new List<GameObject>();
    private List<GameObject> mBarPrebabObjs = new List<GameObject>();
    /// <summary>
    /// 创建
    /// </summary>
    /// <returns></returns>
    public RecodeItem CreatItem()
    {
        // Activated explicitly, so the row shows even when the template object is inactive.
        GameObject itemObj = GameObject.Instantiate(RecodeListItem.gameObject);
        itemObj.SetActive(true);
        SetTransformZero(itemObj, ContentTrans.gameObject);
        
        // Tracked so the next FillListView can destroy it.
        RecodeItem item = itemObj.GetComponent("RecodeItem") as RecodeItem;
        mLinkListItemObjs.Add(itemObj);
        return item;
    }
    /// <summary>
    /// 设置1:1
    /// </summary>
    /// <param name="go"></param>
    /// <param name="parent"></param>
    protected void SetTransformZero(GameObject go, GameObject parent)
    {
        // SetParent keeps world placement, so the local position, rotation and scale are reset
        // afterwards to sit the row at the parent's origin at unit scale.
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
    }
}
/// <summary>
/// The static mInstance points at the last instance to run Awake, which gives other code a way to
/// call FillListView.
/// </summary>
public class RtmpLinkListView : MonoBehaviour
{
    public Transform ContentTrans;
    public RecodeItem RecodeListItem;
    public GameObject mEmptyText;
    private AppMain.SCREENTYPE mCurrentScreenType;
    public static RtmpLinkListView mInstance;
    private void Awake()
    {
        mInstance = this;
        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
     }
    private void OnEnable()
    {

    }
    private void OnDisable()
    {

    }
    /// <summary>
    /// 动态填充数据
    /// </summary>
    /// <param name="itemStr"></param>
    public void FillListView(string itemStr,bool showFirst)
    {
        if (itemStr.IsNullOrEmpty())
            return;
        // Counts the stream and web links seen so far, so the first one can be singled out.
        int rtmpCount = 0;
        for (int j = 0; j < mLinkListItemObjs.Count; ++j)
        {
            //销毁全部数据
            Destroy(mLinkListItemObjs[j]);
            if (j < mBarPrebabObjs.Count)
                Destroy(mBarPrebabObjs[j]);
        }
        PiToolsManager.LinkInfos linkInfos = JsonUtility.FromJson<PiToolsManager.LinkInfos>(itemStr);
        // Links with none of the stream or web schemes are skipped entirely here, unlike in
        // RecodeListView.
        foreach (PiToolsManager.LinkInfo link in linkInfos.infos)
        {
            if (link.url.Contains("rtmp://") || link.url.Contains("rtmps://") || link.url.Contains("rtsp://") || link.url.Contains("http://") || link.url.Contains("https://"))//地址列表直播显示
            {
                rtmpCount++;
                // With showFirst false, the first stream link is not listed; its trimmed url goes
                // to the "filePath" preference and mEmptyText shows until a later link adds a row.
                // For example, three links give two rows, and a single link leaves the list empty.
                if (rtmpCount == 1 && showFirst == false)
                {
                    string firstUrl = link.url.Trim();
                    PlayerPrefs.SetString("filePath", firstUrl);
                    this.mEmptyText.SetActive(true);
                    continue;
                }
                RecodeItem item = CreatItem();
                item.RecodeValue = link.url;
                item.RecodeID = link.id;
                // The limits here are 390, 580 and 790 for the three screen types.
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 390, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 580, item.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    item.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(link.url, 790, item.mUrl);
                }
                // Checked in order, so an rtmp url containing ".flv" still gets icon 0. A ".flv"
                // link over http or https gets icon 3, and other http or https links get icon 2.
                if (link.url.Contains("rtmp://")||link.url.Contains("rtmps://"))
                {
                    item.mIcon.sprite = item.mListIcon[0];
                }
                else if(link.url.Contains("rtsp://"))
                {
                    item.mIcon.sprite = item.mListIcon[1];
                }
                else if (link.url.Contains(".flv"))
                {
                    item.mIcon.sprite = item.mListIcon[3];
                }
                else
                {
                    item.mIcon.sprite = item.mListIcon[2];
                }
                this.mEmptyText.SetActive(false);
            }
        }
    }
    private List<GameObject> mLinkListItemObjs = new List<GameObject>();
    private List<GameObject> mBarPrebabObjs = new List<GameObject>();
    /// <summary>
    /// 创建
    /// </summary>
    /// <returns></returns>
    public RecodeItem CreatItem()
    {
        GameObject itemObj = GameObject.Instantiate(RecodeListItem.gameObject);
        itemObj.SetActive(true);
        SetTransformZero(itemObj, ContentTrans.gameObject);

        RecodeItem item = itemObj.GetComponent("RecodeItem") as RecodeItem;
        mLinkListItemObjs.Add(itemObj);
        return item;
    }
    /// <summary>
    /// 设置1:1
    /// </summary>
    /// <param name="go"></param>
    /// <param name="parent"></param>
    protected void SetTransformZero(GameObject go, GameObject parent)
    {
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
    }
}
