/*
 * Shows the panorama flat on a plane. On enable it switches the shared MakePano mesh to plane
 * form, scales the model to the source video's aspect and fits the orthographic main camera. On
 * disable it restores the sphere mesh and clears its cached sizes. Update reads the plane camera's
 * pixel size each frame, and FixPositionRaw refits the camera only when that size differs from the
 * last one handled. Z rotation accumulates in mRot with its own fit for sideways angles; drags and
 * finger events go to the ScrollPlaneMeshController and pinches to the FOV controller.
 */
using UnityEngine;

public class RawPlaneMode_8k : PanoModeBase
{
    public float mAspectRatio = 2.1f;

    public ScrollPlaneMeshController _Controller;

    [HideInInspector]
    public CameraFovController _CameraFovController;

    public MakePano mRenderModleObj;

    private float mWidth;

    private float mHeight;

    private float mLastWidth;

    private float mLastHeight;

    private float mScaleX;

    private float mScaleY;

    private float mRot;

    protected bool mIsFirst = true;

    protected override void Awake()
    {
        _CameraFovController = base.gameObject.GetComponentsInChildren<CameraFovController>(includeInactive: true)[0];
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The mesh mode is switched before regenerating, so GenerateMesh builds the plane;
        // OnDisable reverses both steps.
        MakePano.getSingle().SetIsSphere(isSphere: false);
        MakePano.getSingle().GenerateMesh();
        SetRawPlaneScale();
        // When mWidth, mLastWidth and both heights are still zero this does nothing; the fit
        // happens once Update has read a real camera size.
        FixPositionRaw();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        MakePano.getSingle().SetIsSphere(isSphere: true);
        MakePano.getSingle().GenerateMesh();
        mWidth = 0f;
        mHeight = 0f;
        mLastWidth = 0f;
        mLastHeight = 0f;
        mRot = 0f;
    }

    public void SetRawPlaneScale()
    {
        Debug.Log("RawPlaneMode mWidth:" + MultiFisheyePlayer.mWidth + "  mHeight:" + MultiFisheyePlayer.mHeight);
        int width = MultiFisheyePlayer.mWidth;
        int height = MultiFisheyePlayer.mHeight;
        Transform modelTransform = mRenderModleObj.transform;
        // Video sizes come from MultiFisheyePlayer; an exact 2:1 frame such as 3840x1920 needs no
        // correction and keeps unit scale.
        if (width == height * 2)
        {
            modelTransform.GetChild(0).localScale = new Vector3(1f, 1f, 1f);
            return;
        }
        // Any other landscape frame scales only Y: 4000x1500 gives mScaleY = 2*1500/4000 = 0.75.
        if (width > height)
        {
            mScaleX = 1f;
            mScaleY = (float)(2.0 * height / width);
            modelTransform.GetChild(0).localScale = new Vector3(1f, mScaleY, 1f);
        }
        else
        {
            // Square or portrait frames scale X instead: 1080x1920 gives 0.5*1080/1920 = 0.28125,
            // applied to the child's width and to the model's x position.
            mScaleX = (float)(0.5 * width / height);
            mScaleY = 0f;
            Vector3 position = modelTransform.localPosition;
            modelTransform.localPosition = new Vector3(position.x * mScaleX, position.y, position.z);
            modelTransform.GetChild(0).localScale = new Vector3(mScaleX, 1f, 1f);
        }
        ATrace.Log("RawPlaneMode mScaleX:" + mScaleX + "  mScaleY:" + mScaleY);
    }

    public override void FlipY(bool b)
    {
        base.FlipY(b);
        if (b)
        {
            if (_Controller)
            {
                if (_FlipX)
                {
                    _Controller.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
                }
                else
                {
                    _Controller.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
                }
            }
        }
        else if (_Controller)
        {
            if (_FlipX)
            {
                _Controller.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                _Controller.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    public override void FlipX(bool b)
    {
        base.FlipX(b);
        if (b)
        {
            if (_Controller)
            {
                if (_FlipY)
                {
                    _Controller.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
                }
                else
                {
                    _Controller.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
                }
            }
        }
        else if (_Controller)
        {
            if (_FlipY)
            {
                _Controller.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
            }
            else
            {
                _Controller.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Only the flags are cleared; the controller keeps its scale until the next FlipX or FlipY
    /// rebuilds it.
    /// </summary>
    public override void ResetFlipXY()
    {
        _FlipX = false;
        _FlipY = false;
    }

    public override void SetZRotate(float rot)
    {
        // Rotation accumulates and wraps to 0 once past 270, so steps of 90 cycle through 90, 180,
        // 270, 0.
        mRot += rot;
        if (mRot > 270f)
        {
            mRot = 0f;
        }
        _Controller.gameObject.transform.localEulerAngles = new Vector3(0f, 0f, mRot);
        // At 90 and 270 the plane lies sideways and gets a larger camera fit: with mAspectRatio
        // 2.1 and a 16:9 viewport (about 1.778) the size is 127*2.1/1.778, about 150, halved in
        // compare mode.
        if (mRot == 90f || mRot == 270f)
        {
            float viewportAspect = _Controller._PlaneCamera.pixelRect.width / _Controller._PlaneCamera.pixelRect.height;
            if (mAspectRatio > viewportAspect)
            {
                Camera.main.orthographicSize = 127f * mAspectRatio / viewportAspect;
                if (_IsCompareMode)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize / 2f;
                    _Controller.gameObject.transform.localPosition = new Vector3(0f, 0f, 20f);
                }
            }
        }
        else
        {
            // Zeroing mLastWidth makes FixPositionRaw treat the size as changed and restore the
            // upright fit, provided mWidth is nonzero.
            mLastWidth = 0f;
            FixPositionRaw();
        }
    }

    public override void OnDrag(DragGesture gesture)
    {
        if (_Controller)
        {
            _Controller.OnDrag(gesture);
        }
    }

    public override void OnPinch(PinchGesture gesture)
    {
        if (_CameraFovController)
        {
            _CameraFovController.OnPinch(gesture);
        }
    }

    public override void OnSimpleFingerDown(object v)
    {
        if (_Controller)
        {
            _Controller.OnSimpleFingerDown(v);
        }
    }

    public override void OnSimpleFingerUp(object v)
    {
        if (_Controller)
        {
            _Controller.OnSimpleFingerUp(v);
        }
    }

    protected override void Update()
    {
        base.Update();
        // In compare mode the cached size is not refreshed, so FixPositionRaw only reacts when
        // other code changes the last-size fields.
        if (!_IsCompareMode)
        {
            mWidth = _Controller._PlaneCamera.pixelRect.width;
            mHeight = _Controller._PlaneCamera.pixelRect.height;
        }
        FixPositionRaw();
    }

    public override void UpdatePositionRaw()
    {
        base.UpdatePositionRaw();
        // 2 by 1 differs from the cached size unless the camera really is 2 by 1 pixels, forcing
        // the next FixPositionRaw to refit.
        mLastWidth = 2f;
        mLastHeight = 1f;
        SetRawPlaneScale();
    }

    public virtual void FixPositionRaw()
    {
        // Runs only when the cached camera size differs from the last one fitted, so an unchanged
        // size costs nothing per frame.
        if (!(mWidth == mLastWidth) || !(mHeight == mLastHeight))
        {
            mLastWidth = mWidth;
            mLastHeight = mHeight;
            // Caps the pinch FOV limit at 130 for the flat view.
            if (_CameraFovController._MaxFov > 130f)
            {
                _CameraFovController._MaxFov = 130f;
            }
            float viewportAspect = _Controller._PlaneCamera.pixelRect.width / _Controller._PlaneCamera.pixelRect.height;
            // A plane wider than the viewport is fitted by width: 2.1 against 1.778 gives
            // 86.5*2.1/1.778 - 0.8, about 101.4; a viewport at least as wide as the plane keeps
            // 86.5.
            if (mAspectRatio > viewportAspect)
            {
                Camera.main.orthographicSize = 86.5f * mAspectRatio / viewportAspect - 0.8f;
            }
            else
            {
                Camera.main.orthographicSize = 86.5f;
            }
        }
    }
}
