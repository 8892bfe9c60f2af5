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
    private const string PHOTO = "jpg/jpeg/png";
    private const string VIDEO = "mp4/mov/mkv/m4v";
    private AppMain.SCREENTYPE mCurrentScreenType;
    private void Awake()
    {
        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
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
        if (itemStr.IsNullOrEmpty())
            return;
        for (int j = 0; j < mLinkListItemObjs.Count; ++j)
        {
            //销毁全部数据
            Destroy(mLinkListItemObjs[j]);
            if (j < mBarPrebabObjs.Count)
                Destroy(mBarPrebabObjs[j]);
        }
        PiToolsManager.LinkInfos p1 = JsonUtility.FromJson<PiToolsManager.LinkInfos>(itemStr);
        foreach (PiToolsManager.LinkInfo s in p1.infos)
        {
            RecodeItem p = CreatItem();
            p.RecodeID = s.id;
            if (s.url.Contains("rtmp://") || s.url.Contains("rtmps://") || s.url.Contains("rtsp://") || s.url.Contains("http://") || s.url.Contains("https://"))
            {
                p.RecodeValue = s.url;
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 388, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 590, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 790, p.mUrl);
                }
                p.mIcon.sprite = p.mListIcon[0];
            }
            else if (PHOTO.Contains(HardwareInterfaceManager.getExtensionName(s.url.ToLower())))
            {
                p.RecodeValue = s.url;
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 388, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 590, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 790, p.mUrl);
                }
                p.mIcon.sprite = p.mListIcon[1];
            }
            else if (VIDEO.Contains(HardwareInterfaceManager.getExtensionName(s.url.ToLower())))
            {
                string tempUrl = s.url.Substring("file://".Length);
                p.RecodeValue = tempUrl;
                s.url = tempUrl;
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 388, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 590, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 790, p.mUrl);
                }
                p.mIcon.sprite = p.mListIcon[2];
            }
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
        GameObject p = GameObject.Instantiate(RecodeListItem.gameObject) as GameObject;
        p.SetActive(true);
        SetTransformZero(p, ContentTrans.gameObject);
        
        RecodeItem p2 = p.GetComponent("RecodeItem") as RecodeItem;
        mLinkListItemObjs.Add(p);
        return p2;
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
    public void FillListView(string itemStr,bool mFirstIsShow)
    {
        if (itemStr.IsNullOrEmpty())
            return;
        int rtmpCount = 0;
        for (int j = 0; j < mLinkListItemObjs.Count; ++j)
        {
            //销毁全部数据
            Destroy(mLinkListItemObjs[j]);
            if (j < mBarPrebabObjs.Count)
                Destroy(mBarPrebabObjs[j]);
        }
        PiToolsManager.LinkInfos p1 = JsonUtility.FromJson<PiToolsManager.LinkInfos>(itemStr);
        foreach (PiToolsManager.LinkInfo s in p1.infos)
        {
            if (s.url.Contains("rtmp://") || s.url.Contains("rtmps://") || s.url.Contains("rtsp://") || s.url.Contains("http://") || s.url.Contains("https://"))//地址列表直播显示
            {
                rtmpCount++;
                if (rtmpCount == 1 && mFirstIsShow == false)
                {
                    string mPath1 = s.url.Trim();
                    PlayerPrefs.SetString("filePath", mPath1);
                    this.mEmptyText.SetActive(true);
                    continue;
                }
                RecodeItem p = CreatItem();
                p.RecodeValue = s.url;
                p.RecodeID = s.id;
                if (mCurrentScreenType == AppMain.SCREENTYPE._1080P)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 390, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 580, p.mUrl);
                }
                else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
                {
                    p.mUrl.text = MonoSingleton<PiToolsManager>.Instance.StripLengthWithSuffix(s.url, 790, p.mUrl);
                }
                if (s.url.Contains("rtmp://")||s.url.Contains("rtmps://"))
                {
                    p.mIcon.sprite = p.mListIcon[0];
                }
                else if(s.url.Contains("rtsp://"))
                {
                    p.mIcon.sprite = p.mListIcon[1];
                }
                else if (s.url.Contains(".flv"))
                {
                    p.mIcon.sprite = p.mListIcon[3];
                }
                else
                {
                    p.mIcon.sprite = p.mListIcon[2];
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
        GameObject p = GameObject.Instantiate(RecodeListItem.gameObject) as GameObject;
        p.SetActive(true);
        SetTransformZero(p, ContentTrans.gameObject);

        RecodeItem p2 = p.GetComponent("RecodeItem") as RecodeItem;
        mLinkListItemObjs.Add(p);
        return p2;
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
