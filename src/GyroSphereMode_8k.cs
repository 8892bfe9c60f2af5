/*
 * Drives the gyroscope-backed inside-sphere view by routing touch gestures to a GyroController and
 * a CameraFovController found among its children at Awake, and to an assigned GyroSphere. Drags
 * become camera pitch and sphere yaw, scaled by the current FOV scale. Pinch and double tap go to
 * the FOV controller. The patrol flag is copied to both gyro components on enable, and again
 * whenever it changes while active. The two flip flags together decide the sphere's mirrored local
 * scale.
 */
using UnityEngine;

public class GyroSphereMode_8k : PanoModeBase
{
    public float Camerav1 = 8f;

    public float Camerav2 = 0.01f;

    public float Spherev1 = 2f;

    public float Spherev2 = 0.01f;

    public float DragSpeed = 1f;

    private GyroController _GyroCameraController;

    public GyroSphere _GyroSphereController;

    private CameraFovController _CameraFovController;

    private float _Cameraspeed;

    private float _Spherespeed;

    protected override void Awake()
    {
        // Both lookups take the first match, inactive children included; with no such child the
        // [0] index throws, so the hierarchy must contain one of each.
        _GyroCameraController = base.gameObject.GetComponentsInChildren<GyroController>(includeInactive: true)[0];
        _CameraFovController = base.gameObject.GetComponentsInChildren<CameraFovController>(includeInactive: true)[0];
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Pushes the flag that EnablePatrol stored while the object was inactive, so a change made
        // before activation still reaches both controllers.
        _GyroCameraController.mEnablePatrol = mEnablePatrol;
        _GyroSphereController.mEnablePatrol = mEnablePatrol;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    public override void FlipY(bool b)
    {
        base.FlipY(b);
        // The scale is rebuilt from both flags each time, so flipping Y keeps an existing X
        // mirror: with _FlipX set, FlipY(true) gives (-1,-1,1) and FlipY(false) gives (-1,1,1).
        if (b)
        {
            if (_GyroSphereController)
            {
                if (_FlipX)
                {
                    _GyroSphereController.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
                }
                else
                {
                    _GyroSphereController.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
                }
            }
        }
        else if (_GyroSphereController)
        {
            if (_FlipX)
            {
                _GyroSphereController.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                _GyroSphereController.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    public override void FlipX(bool b)
    {
        base.FlipX(b);
        // Same table as FlipY with the axes swapped, so the four flag combinations give the same
        // scale whichever of the two methods is called last.
        if (b)
        {
            if (_GyroSphereController)
            {
                if (_FlipY)
                {
                    _GyroSphereController.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
                }
                else
                {
                    _GyroSphereController.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
                }
            }
        }
        else if (_GyroSphereController)
        {
            if (_FlipY)
            {
                _GyroSphereController.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
            }
            else
            {
                _GyroSphereController.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    public override void EnablePatrol(bool b)
    {
        base.EnablePatrol(b);
        mEnablePatrol = b;
        // While inactive only mEnablePatrol is kept; OnEnable copies it to the controllers later.
        if (base.gameObject.activeInHierarchy)
        {
            _GyroCameraController.mEnablePatrol = mEnablePatrol;
            _GyroSphereController.mEnablePatrol = mEnablePatrol;
        }
    }

    public override void OnDrag(DragGesture gesture)
    {
        // PiPanoView_8k passes null when the drag began on UI, is over UI or uses several fingers,
        // so such drags are dropped here.
        if (gesture == null)
        {
            return;
        }
        // With patrol on, only vertical movement is used, fed to AddYPitch; horizontal drag does
        // nothing.
        if (mEnablePatrol)
        {
            if (gesture.Phase == ContinuousGesturePhase.Updated && _GyroCameraController)
            {
                // Speed grows with FOV scale: at a scale of 90 the factor is 90/600 = 0.15, so a
                // 10-pixel vertical drag adds 1.5.
                DragSpeed = _CameraFovController.mCurrentScale / 600f;
                _GyroCameraController.AddYPitch(gesture.LastDelta.y * DragSpeed);
            }
        }
        else
        {
            switch (gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    break;
                case ContinuousGesturePhase.Updated:
                    if (_GyroCameraController)
                    {
                        DragSpeed = _CameraFovController.mCurrentScale / 600f;
                        // Outside patrol the vertical delta is negated for manual camera pitch,
                        // while the horizontal delta turns the sphere rather than the camera.
                        _GyroCameraController.AddManualPitch((0f - gesture.LastDelta.y) * DragSpeed);
                    }
                    if (_GyroSphereController)
                    {
                        DragSpeed = _CameraFovController.mCurrentScale / 600f;
                        _GyroSphereController.AddManualYaw(gesture.LastDelta.x * DragSpeed);
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    break;
            }
        }
    }

    public override void OnPinch(PinchGesture gesture)
    {
        if (_CameraFovController)
        {
            _CameraFovController.OnPinch(gesture);
        }
    }

    public override void OnDoubleTap(TapGesture gesture)
    {
        if (_CameraFovController)
        {
            _CameraFovController.OnDoubleTap(gesture);
        }
    }

    protected override void Update()
    {
        base.Update();
    }
}
