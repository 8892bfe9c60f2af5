using UnityEngine;

/// <summary>
/// Base of the camera rigs: holds the camera it drives and whether a pinch is going on.
/// </summary>
public class CameraControllerBase : MonoBehaviour
{
    public Camera _ControlCamera;
    [HideInInspector]
    public bool _IsPinching = false;
    private int mLastPinchFrame;

    protected virtual void Awake()
    {
        if (_ControlCamera == null)
            _ControlCamera = GetComponentInChildren<Camera>(true);
    }

    public virtual void OnPinch(PinchGesture gesture)
    {
        mLastPinchFrame = Time.frameCount;
        _IsPinching = gesture.Phase != ContinuousGesturePhase.Ended;
    }

    public virtual void OnDoubleTap(TapGesture gesture) { }

    // A pinch whose end was dropped (it ended over the UI) must not block drags.
    protected virtual void LateUpdate()
    {
        if (_IsPinching && Time.frameCount - mLastPinchFrame > 1)
            _IsPinching = false;
    }
}
