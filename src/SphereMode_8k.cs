/*
 * Drives a sphere view through a SphereController. On enable it copies its fish-mode and patrol
 * flags to the controller, and it copies the patrol flag again whenever that flag changes while
 * active. Drags are turned into a rotation speed from the FOV controller's current scale and
 * passed on unless a pinch is in progress. Pinch and double tap go to the FOV controller found
 * among the children. The two flip flags together set the controller's mirrored local scale.
 */
using UnityEngine;

public class SphereMode_8k : PanoModeBase
{
    private CameraFovController _FovController;

    public SphereController _SphereController;

    public bool mIsFishMode;

    public float mDragSpeed = 800f;

    protected override void Awake()
    {
        // Takes the first CameraFovController among the children, inactive ones included; without
        // one the [0] index throws.
        _FovController = base.gameObject.GetComponentsInChildren<CameraFovController>(includeInactive: true)[0];
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _SphereController.mIsFishMode = mIsFishMode;
        _SphereController.mEnablePatrol = mEnablePatrol;
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void EnablePatrol(bool b)
    {
        base.EnablePatrol(b);
        mEnablePatrol = b;
        if (base.gameObject.activeInHierarchy)
        {
            // Only pushed while active; OnEnable copies the stored flag otherwise.
            _SphereController.mEnablePatrol = mEnablePatrol;
        }
    }

    public override void FlipY(bool b)
    {
        // Stores the flag itself instead of calling base.FlipY, then rebuilds the scale from both
        // flags, using the same table as FlipX.
        _FlipY = b;
        if (b)
        {
            if (_SphereController)
            {
                if (_FlipX)
                {
                    _SphereController.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
                }
                else
                {
                    _SphereController.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
                }
            }
        }
        else if (_SphereController)
        {
            if (_FlipX)
            {
                _SphereController.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                _SphereController.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    public override void FlipX(bool b)
    {
        base.FlipX(b);
        if (b)
        {
            if (_SphereController)
            {
                if (_FlipY)
                {
                    _SphereController.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
                }
                else
                {
                    _SphereController.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
                }
            }
        }
        else if (_SphereController)
        {
            if (_FlipY)
            {
                _SphereController.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
            }
            else
            {
                _SphereController.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    public override void OnDrag(DragGesture gesture)
    {
        // Drags are ignored while a pinch is running, so a two-finger zoom does not also spin the
        // sphere.
        if (!_FovController._IsPinching && _SphereController)
        {
            // Up to a scale of 90 the divisor is 700; above that it falls from 650 toward 260 as
            // the scale reaches 130, and Lerp clamps it beyond. At 110, t = 0.5 gives 455.
            mDragSpeed = ((!(_FovController.mCurrentScale > 90f)) ? 700f : Mathf.Lerp(650f, 260f, (_FovController.mCurrentScale - 90f) / 40f));
            // Speed is scale over divisor, so wider views turn faster per pixel: 90/700 is about
            // 0.13, while 110/455 is about 0.24.
            _SphereController.mSpeed = _FovController.mCurrentScale / mDragSpeed;
            _SphereController.OnDrag(gesture);
        }
    }

    public override void OnPinch(PinchGesture gesture)
    {
        if (_FovController)
        {
            _FovController.OnPinch(gesture);
        }
    }

    public override void OnDoubleTap(TapGesture gesture)
    {
        if (_FovController)
        {
            _FovController.OnDoubleTap(gesture);
        }
    }

    public override void OnSimpleFingerDown(object v)
    {
        if (_SphereController)
        {
            _SphereController.OnSimpleFingerDown(v);
        }
    }
}
