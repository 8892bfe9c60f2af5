/*
 * Represents one row of a saved-link list. A click saves the row's RecodeID under "LinkID" in
 * PlayerPrefs and hands RecodeValue to PiPlayerService, setting its mPlayerFileUrl and asking it
 * to play that path or URL.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CoreFramework;

public class RecodeItem : ViewBase
{
    public List<Sprite> mListIcon;
    public Image mIcon;
    public Text mUrl;
    public Button mMainBtn;
    /// <summary>
    /// Stays -1 until a list view assigns the link id.
    /// </summary>
    [HideInInspector]
    public int RecodeID = -1;
    [HideInInspector]
    public string RecodeValue;
    private string mUrlStr;
    private const string VIDEO = "mp4/mov/mkv/m4v";
    protected override void Awake()
    {
        base.Awake();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        mMainBtn.onClick.AddListener(OnMainClick);
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        mMainBtn.onClick.RemoveListener(OnMainClick);
    }
    private void OnMainClick()
    {
        mUrlStr = RecodeValue;
        PlayerPrefs.SetInt("LinkID", RecodeID);
        HardwareInterface.PIPlayer.PiPlayerService.mInstance.mPlayerFileUrl = mUrlStr;
        HardwareInterface.PIPlayer.PiPlayerService.mInstance.PlayerFile(mUrlStr);
    }
}
