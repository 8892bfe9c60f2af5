using UnityEngine;

/// <summary>
/// Base of the camera rigs: holds the camera it drives and whether a pinch is going on.
/// </summary>
public class CameraControllerBase : MonoBehaviour
{
    public Camera _ControlCamera;
    [HideInInspector]
    public bool _IsPinching = false;

    protected virtual void Awake()
    {
    }

    public virtual void OnPinch(PinchGesture gesture)
    {
        _IsPinching = gesture.Phase != ContinuousGesturePhase.Ended;
    }

    public virtual void OnDoubleTap(TapGesture gesture) { }
}
