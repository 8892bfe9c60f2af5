using UnityEngine;

/// <summary>
/// Flat view of a local photo or video: the picture on a plane that drags pan, the wheel zooms, and the
/// rotate button turns by quarter turns. The file view's twin of RawPlaneMode_8k.
/// </summary>
public class RawPlaneMode : PanoModeBase
{
    public ScrollPlaneMeshController _Controller;

    private CameraFovController _CameraFovController;
    private float mRot;

    protected override void Awake()
    {
        _CameraFovController = GetComponentsInChildren<CameraFovController>(true)[0];
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        mRot = 0f;
        _Controller.transform.localEulerAngles = Vector3.zero;
    }

    public override void FlipX(bool b)
    {
        base.FlipX(b);
        Mirror();
    }

    public override void FlipY(bool b)
    {
        base.FlipY(b);
        Mirror();
    }

    public override void ResetFlipXY()
    {
        base.ResetFlipXY();
        Mirror();
    }

    private void Mirror()
    {
        _Controller.transform.localScale = new Vector3(_FlipX ? -1f : 1f, _FlipY ? -1f : 1f, 1f);
    }

    // Steps of 90 cycle through 90, 180, 270, 0.
    public override void SetZRotate(float rot)
    {
        mRot += rot;
        if (mRot > 270f)
            mRot = 0f;
        _Controller.transform.localEulerAngles = new Vector3(0f, 0f, mRot);
    }

    public override void OnDrag(DragGesture gesture)
    {
        _Controller.OnDrag(gesture);
    }

    public override void OnPinch(PinchGesture gesture)
    {
        _CameraFovController.OnPinch(gesture);
    }

    public override void OnSimpleFingerDown(object v)
    {
        _Controller.OnSimpleFingerDown(v);
    }

    public override void OnSimpleFingerUp(object v)
    {
        _Controller.OnSimpleFingerUp(v);
    }
}
