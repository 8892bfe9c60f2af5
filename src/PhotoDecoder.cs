/*
 * Reads an image file from disk, decodes it into a texture and shows it on the panorama view. Load
 * reads the whole file, decodes it, swaps out the previous texture, stores its size in PlayerPrefs
 * and shows it, then checks the width. A width out of range, or any exception, sends a
 * hardware-error message and leaves _SuccessLoad false. Deinit destroys the texture and hides the
 * view.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using CoreFramework;
using HardwareInterface.PIPlayer;

public class PhotoDecoder : DecoderBase
{
    public Texture2D _CurrentTexture;

    public int _CurrentWidth;

    public int _CurrentHeight;
    /// <summary>
    /// Ends a load true only when decoding succeeds and the width passes the check.
    /// </summary>
    public bool _SuccessLoad;
    FileStream fileStream;

    /// <summary>
    /// Screen size captured at each load; DealySetWindowsSize restores it when the player view
    /// keeps its window.
    /// </summary>
    int mWindowWidth;
    int mWindowHeight;

    /// <summary>
    /// The parameter array is not used; the base Init is called with none.
    /// </summary>
    public override void Init(params object[] paramarr)
    {
        base.Init();
    }

    public override void Load(string url, bool autoPlay = true)
    {
        _SuccessLoad = false;
        LoadByIO(url);
    }

    public override void Load(Texture2D tex)
    {
        // Unity's object test skips both null and destroyed textures.
        if (tex)
        {
            MonoSingleton<PIPanoView>.Instance.SetTexture(tex, null);
        }
    }

    void ShrinkSize(ref int width, ref int height)
    {
        if (width > SystemInfo.maxTextureSize)
        {
            Debug.LogWarning("Shrink Texture Size: " + width + "  " + height + " ; Max Texture width:" +
                             SystemInfo.maxTextureSize);
            float aspect = height * 1.0f / width;
            height = Mathf.CeilToInt(SystemInfo.maxTextureSize * aspect);
            width = SystemInfo.maxTextureSize;
        }
    }

    public override void Deinit()
    {
        ATrace.Log("Photo Decoder Deinit");
        if (!fileStream.IsNull()) fileStream.Dispose();
        if (_CurrentTexture)
        {
            GameObject.Destroy(_CurrentTexture);
            _CurrentTexture = null;
        }

        _SuccessLoad = false;
        MonoSingleton<PIPanoView>.Instance.Hide();
        base.Deinit();
    }

    void LoadByIO(string url)
    {
        try
        {
            fileStream = new FileStream(url, FileMode.Open, FileAccess.Read);
            fileStream.Seek(0, SeekOrigin.Begin);
            // 创建文件长度缓冲区
            byte[] bytes = new byte[fileStream.Length];
            // 读取文件
            fileStream.Read(bytes, 0, (int)fileStream.Length);
            // The bytes are read, so the file is let go rather than held open while it is shown.
            fileStream.Dispose();
            // The 4x4 size is only initial; LoadImage resizes the texture to the decoded image.
            Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            texture.LoadImage(bytes);
            _SuccessLoad = true;

            // The previous texture is destroyed only once the new one has decoded, so a failed
            // read leaves the old one in place.
            if (_CurrentTexture)
            {
                GameObject.Destroy(_CurrentTexture);
                _CurrentTexture = null;
            }

            _CurrentTexture = texture;
            _CurrentWidth = _CurrentTexture.width;
            _CurrentHeight = _CurrentTexture.height;
            PlayerPrefs.SetInt("FileWidth", _CurrentWidth);
            PlayerPrefs.SetInt("FileHeight", _CurrentHeight);
            ATrace.Log("LoadByIO _CurrentWidth:" + _CurrentWidth + "  _CurrentHeight:" + _CurrentHeight);
            mWindowWidth = Screen.width;
            mWindowHeight = Screen.height;
            // The texture is shown before the width check, so an image that fails the check has
            // still been handed to the view.
            Load(_CurrentTexture);
            // Accepts widths from 10 up to the device's maximum texture size; a 9-pixel-wide image
            // fails here.
            if (_CurrentWidth < 10 || _CurrentWidth > SystemInfo.maxTextureSize)
            {
                _SuccessLoad = false;
                C2C_OnHardwareError onHardwareError = new C2C_OnHardwareError();
                // Only the error code depends on compare mode.
                if (PiPlayerService.mInstance.mIsCompareMode)
                    onHardwareError.errorCode = 10002;
                else
                    onHardwareError.errorCode = 10000;
                Message.Send(onHardwareError);
            }
            else
            {
                //避免上一个播放过窗口会改变
                if (!PiPlayerService.mInstance.mIsPreOrNextFile)
                {
                    // PhotoDecoder is not a MonoBehaviour, so the coroutine is hosted on the
                    // TimerManager singleton.
                    MonoSingleton<TimerManager>.Instance.StartCoroutine(DealySetWindowsSize());
                }

                _SuccessLoad = true;
            }
        }
        catch (System.Exception e)
        {
            // Reached for any failure opening, reading or decoding the file.
            _SuccessLoad = false;
            if (!fileStream.IsNull()) fileStream.Dispose();
            ATrace.LogError("onLoadFailed:" + e);
            C2C_OnHardwareError onHardwareError = new C2C_OnHardwareError();
            if (PiPlayerService.mInstance.mIsCompareMode)
                onHardwareError.errorCode = 10002;
            else
                onHardwareError.errorCode = 10000;
            Message.Send(onHardwareError);
        }
    }

    /// <summary>
    /// Picks a default size by screen type (1280x720, 1920x1080 for 2K, 2880x1620 for 4K). It then
    /// either restores the window size captured at load or applies the saved PlayerWidth and
    /// PlayerHeight, falling back to that default, and both calls keep windowed mode. The yields
    /// come after, so the resolution is set within the coroutine's first step.
    /// </summary>
    IEnumerator DealySetWindowsSize()
    {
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

        if (PlayerView.mInstance.mKeepWindows)
        {
            Screen.SetResolution(mWindowWidth, mWindowHeight, false);
        }
        else
        {
            Screen.SetResolution(PlayerPrefs.GetInt("PlayerWidth", width),
                PlayerPrefs.GetInt("PlayerHeight", height),
                false);
        }

        yield return new WaitForEndOfFrame();
        yield return new WaitForFixedUpdate();
    }
}
