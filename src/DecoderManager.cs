/*
 * Keeps one decoder object per source kind (device stream, file stream, photo, live) and runs at
 * most one of them at a time. Init fills the six slots, putting a do-nothing DecoderBase, or a
 * PhotoDecoder for the photo slot, wherever no decoder is passed. Each Start method stops the
 * running decoder first. StartDecoder then records the wanted state and hardware choice, and
 * RealStart picks the slot and calls its Init with the array given to SetParamArr. While a decoder
 * is current, Update calls its Process every frame, and StopDecoder calls its Deinit and clears
 * it.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DecoderBase
{
    /// <summary>
    /// Reports the device-stream state unless a subclass overrides it; the base decoders that
    /// DecoderManager.Init uses as fillers keep this value.
    /// </summary>
    public virtual DecoderManager.ENUMDECODERSTATE _DecoderState
    {
        get { return DecoderManager.ENUMDECODERSTATE.EDS_STREAM_FROM_DEVICE; }
    }

    public static Texture2D GetDefaultTex()
    {
        return Texture2D.blackTexture;
    }

    public virtual void Init(params object[] paramarr)
    {
    }

    public virtual void Deinit()
    {
        GetDefaultTex();
    }

    public virtual void Process()
    {
    }

    public virtual void Load(string url, bool autoPlay = true)
    {
    }

    public virtual void Load(Texture2D tex)
    {
    }

    public virtual void Unload()
    {
    }
}

public class DecoderManager : MonoSingleton<DecoderManager>
{
    /// <summary>
    /// Each source is one bit (1, 2, 4, 8); EDS_NONE marks the pending start and stop fields as
    /// spent and the current state as idle.
    /// </summary>
    public enum ENUMDECODERSTATE
    {
        EDS_NONE = -1,
        EDS_STREAM_FROM_DEVICE = 1 << 0,
        EDS_STREAM_FROM_FILE = 1 << 1,
        EDS_PHOTO_FILE = 1 << 2,
        EDS_STREAM_FROM_LIVE = 1 << 3
    }

    /// <summary>
    /// Starts as the device state though no decoder runs yet, so the first StopDecoder passes
    /// RealStop's check but finds no decoder to release.
    /// </summary>
    private ENUMDECODERSTATE _CurrentDecoderState = ENUMDECODERSTATE.EDS_STREAM_FROM_DEVICE;

    private DecoderBase _SoftDeviceDecoder;
    private DecoderBase _HardwareDeviceDecoder;
    private DecoderBase _SoftFileDecoder;
    private DecoderBase _HardwareFileDecoder;
    private DecoderBase _PhotoFileDecoder;
    private DecoderBase _LiveFileDecoder;
    private DecoderBase _CurrentDecoder;

    /// <summary>
    /// Hand-off from StartDecoder to RealStart; reset to EDS_NONE once the start is done.
    /// </summary>
    private ENUMDECODERSTATE _WillStartDecoderState;
    private bool _WillStartbHardware;

    private ENUMDECODERSTATE _WillStopDecoderState;
    /// <summary>
    /// Kept by reference from SetParamArr and passed to every later Init, so it must be set before
    /// the Start call that needs it; null if never set.
    /// </summary>
    private object[] _DecoderParamArr;

    /// <summary>
    /// Read only when StartDeviceDecoder or StartVideoFileDecoder runs, so changing a flag affects
    /// the next start, not the running decoder.
    /// </summary>
    public bool _CurrentDeviceHareware = true;
    public bool _CurrentVideoFileHardware = true;

    /// <summary>
    /// Must run before any Start method, or RealStart finds a null slot and only logs an error.
    /// Calling it again replaces the slots without stopping the decoder that is running.
    /// </summary>
    public void Init(DecoderBase softdevice = null,
        DecoderBase harewaredevice = null,
        DecoderBase softfile = null,
        DecoderBase hardwarefile = null,
        DecoderBase photodecoder = null,
        DecoderBase livefiledecoder = null)
    {
        if (softdevice != null) _SoftDeviceDecoder = softdevice;
        else _SoftDeviceDecoder = new DecoderBase();
        if (harewaredevice != null) _HardwareDeviceDecoder = harewaredevice;
        else _HardwareDeviceDecoder = new DecoderBase();
        if (softfile != null) _SoftFileDecoder = softfile;
        else _SoftFileDecoder = new DecoderBase();
        if (hardwarefile != null) _HardwareFileDecoder = hardwarefile;
        else _HardwareFileDecoder = new DecoderBase();
        if (photodecoder == null) _PhotoFileDecoder = new PhotoDecoder();
        else _PhotoFileDecoder = photodecoder;
        if (livefiledecoder == null) _LiveFileDecoder = new DecoderBase();
        else _LiveFileDecoder = livefiledecoder;
    }

    public void Deinit()
    {
        StopDecoder();
    }

    public void StartDeviceDecoder()
    {
        StopDecoder();
        StartDecoder(ENUMDECODERSTATE.EDS_STREAM_FROM_DEVICE, _CurrentDeviceHareware);
    }

    /// <summary>
    /// Stops first so the old decoder's Deinit runs before the file decoder's Init.
    /// </summary>
    public void StartVideoFileDecoder()
    {
        StopDecoder();
        StartDecoder(ENUMDECODERSTATE.EDS_STREAM_FROM_FILE, _CurrentVideoFileHardware);
    }

    public bool IsCurrentPlayer()
    {
        if (_CurrentDecoder is PlayerDecoderBase)
            return true;
        return false;
    }

    public DecoderBase GetCurrentDecoder()
    {
        return _CurrentDecoder;
    }

    public PlayerDecoderBase GetCurrentPlayerDecoder()
    {
        var decoder = _CurrentDecoder as PlayerDecoderBase;
        if (decoder != null)
            return decoder;
        return null;
    }

    /// <summary>
    /// Searches the hardware pair (device, then file) or the software pair, then the photo and live
    /// slots, and returns the first object that is a T. With the default slots,
    /// GetDecoder&lt;PhotoDecoder&gt;(false) misses both software slots and returns the photo slot;
    /// null if nothing matches.
    /// </summary>
    public T GetDecoder<T>(bool hardware = true) where T : DecoderBase
    {
        T decoder = null;
        if (hardware)
        {
            decoder = _HardwareDeviceDecoder as T;
            if (decoder != null)
                return decoder;
            decoder = _HardwareFileDecoder as T;
            if (decoder != null)
                return decoder;
        }
        else
        {
            decoder = _SoftDeviceDecoder as T;
            if (decoder != null)
                return decoder;
            decoder = _SoftFileDecoder as T;
            if (decoder != null)
                return decoder;
        }

        decoder = _PhotoFileDecoder as T;
        if (decoder != null)
            return decoder;
        decoder = _LiveFileDecoder as T;
        if (decoder != null)
            return decoder;

        return null;
    }

    public void StartPhotoFileDecoder()
    {
        StopDecoder();
        // The hardware flag is ignored for photo and live starts; RealStart uses the single slot
        // for each.
        StartDecoder(ENUMDECODERSTATE.EDS_PHOTO_FILE, true);
    }

    public void StartLiveFileDecoder()
    {
        StopDecoder();
        StartDecoder(ENUMDECODERSTATE.EDS_STREAM_FROM_LIVE);
    }

    void StartDecoder(ENUMDECODERSTATE state, bool bhardware = true)
    {
        _WillStartDecoderState = state;
        _WillStartbHardware = bhardware;
        RealStart();
    }

    public void StopDecoder()
    {
        // Copies the current state, so a second StopDecoder after one that released a decoder
        // finds EDS_NONE and does nothing.
        _WillStopDecoderState = _CurrentDecoderState;
        RealStop();
    }

    void RealStart()
    {
        Debug.LogFormat("state:{0} hardware:{1}", _WillStartDecoderState, _WillStartbHardware);
        if (_WillStartDecoderState != ENUMDECODERSTATE.EDS_NONE)
        {
            var state = _WillStartDecoderState;
            var bhardware = _WillStartbHardware;
            // The state is set before the slot is chosen, so it is set even when the chosen slot
            // is null.
            _CurrentDecoderState = state;
            switch (state)
            {
                case ENUMDECODERSTATE.EDS_STREAM_FROM_DEVICE:
                {
                    if (bhardware)
                        _CurrentDecoder = _HardwareDeviceDecoder;
                    else
                        _CurrentDecoder = _SoftDeviceDecoder;
                }
                    break;
                case ENUMDECODERSTATE.EDS_STREAM_FROM_FILE:
                {
                    if (bhardware)
                        _CurrentDecoder = _HardwareFileDecoder;
                    else
                        _CurrentDecoder = _SoftFileDecoder;
                }
                    break;
                case ENUMDECODERSTATE.EDS_PHOTO_FILE:
                {
                    _CurrentDecoder = _PhotoFileDecoder;
                }
                    break;
                case ENUMDECODERSTATE.EDS_STREAM_FROM_LIVE:
                {
                    _CurrentDecoder = _LiveFileDecoder;
                }
                    break;
            }

            if (_CurrentDecoder != null)
            {
                _CurrentDecoder.Init(_DecoderParamArr);
            }
            else
            {
                ATrace.LogError("Decorder Is Null!");
            }

            Debug.LogFormat("currentDecoder:{0}", _CurrentDecoder);
            _WillStartDecoderState = ENUMDECODERSTATE.EDS_NONE;
        }
    }

    void RealStop()
    {
        if (_WillStopDecoderState != ENUMDECODERSTATE.EDS_NONE)
        {
            //如果当前正在解码中,终止当前解码器,进行释放操作
            if (_CurrentDecoder != null)
            {
                _CurrentDecoderState = ENUMDECODERSTATE.EDS_NONE;
                _CurrentDecoder.Deinit();
                // The reference is dropped after Deinit so Update stops calling Process on a
                // released decoder.
                _CurrentDecoder = null;
            }

            _WillStopDecoderState = ENUMDECODERSTATE.EDS_NONE;
        }
    }

    IEnumerator RealStartStop()
    {
        yield return new WaitForEndOfFrame();
        RealStop();
        RealStart();
    }

    /// <summary>
    /// Called once per frame by Unity; passes each frame on to the running decoder.
    /// </summary>
    public void Update()
    {
        if (_CurrentDecoder != null)
        {
            _CurrentDecoder.Process();
        }
    }

    public void SetCurrentVideoFileHardware(bool hardware)
    {
        _CurrentVideoFileHardware = hardware;
    }

    public void SetCurrentDeviceHardware(bool hardware)
    {
        _CurrentDeviceHareware = hardware;
    }

    public bool GetCurrentVideoFileHardware()
    {
        return _CurrentVideoFileHardware;
    }

    public bool GetCurrentDeviceHardware()
    {
        return _CurrentDeviceHareware;
    }

    public void SetParamArr(params object[] arr)
    {
        _DecoderParamArr = arr;
    }
}
