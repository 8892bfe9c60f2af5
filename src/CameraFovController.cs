/*
 * Zooms the controlled camera from pinch, double-tap and mouse-wheel input, and converts screen
 * drags into rotation angles on a sphere around the origin. Zoom changes the orthographic size or
 * perspective field of view within _MinFov.._MaxFov and mirrors it in mCurrentScale. For
 * perspective wheel zoom at 90 degrees or wider, the controller's transform also slides along z
 * between mDistanceMin and 0. The angle methods read mCurrentScale and that z offset, and measure
 * the camera's axis fields from frustum corners. Awake must run first because it caches the camera
 * transform that GetCorners uses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class CameraFovController : CameraControllerBase
{
    public float _DefaultFov = 90;
    /// <summary>
    /// Upper zoom bound for both projection modes; the orthographic wheel path can raise it at run
    /// time.
    /// </summary>
    public float _MaxFov = 90;
    /// <summary>
    /// Lower zoom bound, 0 unless set, shared by size and field of view.
    /// </summary>
    public float _MinFov;
    private Transform tx;
    /// <summary>
    /// Remembers which end of the range the last double tap chose; OnEnable does not reset it.
    /// </summary>
    private bool mIsScale;
    public float _Sensitive = 1;
    /// <summary>
    /// Recomputed on every wheel tick, so the initial value only matters before the first scroll.
    /// </summary>
    private float mScaleSpeed = 30f;
    public float mCurrentScale;
    private float mCurrentPosScale;
    /// <summary>
    /// Farthest z the wheel can pull the controller back to; its negation is also the sphere radius
    /// in the angle methods.
    /// </summary>
    public float mDistanceMin = -50f;
    public float mPosScaleSpeed = 40f;

    protected override void Awake()
    {
        base.Awake();
        // Cached here because GetCorners reads it for the camera's position and axes.
        tx = _ControlCamera.transform; 
    }

    protected void OnEnable()
    {
        if (_ControlCamera)
        {
            if (_ControlCamera.orthographic)
            {
                mCurrentScale = _ControlCamera.orthographicSize;
            }
            else
            {
                _ControlCamera.fieldOfView = _DefaultFov;
                mCurrentScale = _ControlCamera.fieldOfView;
                // Perspective mode starts with the controller at its parent's origin, so the
                // sphere maths begins with a distance of 0.
                this.transform.localPosition = Vector3.zero;
            }


            _ControlCamera.transform.localRotation = Quaternion.identity;
        }
    }

    public override void OnPinch(PinchGesture gesture)
    {
        base.OnPinch(gesture);


        if (_ControlCamera)
        {
            if (_ControlCamera.orthographic)
            {
                // The delta is subtracted after scaling by _Sensitive, so a positive delta shrinks
                // the size (zooms in).
                _ControlCamera.orthographicSize -= gesture.Delta * _Sensitive;
                _ControlCamera.orthographicSize = Mathf.Clamp(_ControlCamera.orthographicSize, _MinFov, _MaxFov);
            }
            else
            {
                
                _ControlCamera.fieldOfView -= gesture.Delta * _Sensitive;
                _ControlCamera.fieldOfView = Mathf.Clamp(_ControlCamera.fieldOfView, _MinFov, _MaxFov);
                // ReturnViewAngle reads mCurrentScale and the camera's z, so both follow the zoom
                // as the wheel leaves them: a narrower view than 90 puts the camera at the centre.
                mCurrentScale = _ControlCamera.fieldOfView;
                if (mCurrentScale < 90)
                {
                    this.transform.position = new Vector3(0, 0f, 0f);
                }
            }
        }
    }

    public override void OnDoubleTap(TapGesture gesture)
    {
        base.OnDoubleTap(gesture);

        if (_ControlCamera)
        {
            if (_ControlCamera.orthographic)
            {
                // Successive double taps alternate between _MinFov and _MaxFov; the first one goes
                // to _MinFov because the flag starts false.
                if (mIsScale)
                {
                    mIsScale = false;
                    _ControlCamera.orthographicSize = _MaxFov;                  
                }
                else
                {
                    mIsScale = true;
                    _ControlCamera.orthographicSize = _MinFov;                  
                }
            }
            else
            {
                if (mIsScale)
                {
                    mIsScale = false;
                    _ControlCamera.fieldOfView = _MaxFov;                    
                }
                else
                {
                    mIsScale = true;
                    _ControlCamera.fieldOfView = _MinFov;                   
                }
                // As for the pinch: the scale and the camera's place follow the new view.
                mCurrentScale = _ControlCamera.fieldOfView;
                if (mCurrentScale < 90)
                {
                    this.transform.position = new Vector3(0, 0f, 0f);
                }
            }
        }
    }

    private void Update()
    {
        // Wheel input is ignored while the mouse is over any UI raycast target.
        if (IsPointerOverUIObject())
        {
            return;
        }

        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            if (_ControlCamera.orthographic)
            {
                mCurrentScale = _ControlCamera.orthographicSize;

                // If the size already exceeds the bound, the bound is raised to size + 30 so the
                // clamp below doesn't snap the view inward.
                if (_MaxFov < _ControlCamera.orthographicSize)
                {
                    _MaxFov = _ControlCamera.orthographicSize + 30;
                }

                // Orthographic step scales with the range: a _MaxFov of 90 gives about 20.9 units
                // per unit of wheel axis.
                mScaleSpeed = _MaxFov / 4.3f;

                mCurrentScale -= Input.GetAxis("Mouse ScrollWheel") * mScaleSpeed;
                mCurrentScale = Mathf.Clamp(mCurrentScale, _MinFov, _MaxFov);
                _ControlCamera.orthographicSize = mCurrentScale;               
            }
            else
            {
                
                // Perspective step is a fixed 30 degrees per unit, so a wheel axis of 0.1 narrows
                // the view by 3 degrees.
                mScaleSpeed = 30f;
                mCurrentScale = _ControlCamera.fieldOfView;

                mCurrentScale -= Input.GetAxis("Mouse ScrollWheel") * mScaleSpeed;
                mCurrentScale = Mathf.Clamp(mCurrentScale, _MinFov, _MaxFov);
                _ControlCamera.fieldOfView = mCurrentScale;

                // This branch needs _MaxFov of at least 90. Scrolling out at the clamp moves back
                // instead: z = -10 with axis -0.1 becomes -14, clamped to [mDistanceMin, 0].
                // Narrowing below 90 returns the camera to the centre at once.
                if (mCurrentScale >= 90)
                {
                    mCurrentPosScale = this.transform.position.z;
                    mCurrentPosScale += Input.GetAxis("Mouse ScrollWheel") * mPosScaleSpeed;
                    mCurrentPosScale = Mathf.Clamp(mCurrentPosScale, mDistanceMin, 0);
                    this.transform.position = new Vector3(0, 0f, mCurrentPosScale);
                }
                else
                {
                    this.transform.position = new Vector3(0, 0f, 0f);
                }
            }                        
        }      
    }

    private bool IsPointerOverUIObject()
    {
        // Builds a pointer event at the mouse position and raycasts it through every raycaster of
        // the current EventSystem; any hit counts.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);
        return results.Count > 0;
    }

    private Vector3[] GetCorners(float distance)
    {
        // Corners of the view rectangle at the given distance along forward, in order top-left,
        // top-right, bottom-left, bottom-right.
        Vector3[] corners = new Vector3[4];

        float halfFOV = (_ControlCamera.fieldOfView * 0.5f) * Mathf.Deg2Rad;
        float aspect = _ControlCamera.aspect;

        // These are half-extents: at 90 degrees and distance 8.5 the half-height is 8.5, and with
        // a 16:9 aspect the half-width is about 15.1.
        float height = distance * Mathf.Tan(halfFOV);
        float width = height * aspect;

        corners[0] = tx.position - (tx.right * width);
        corners[0] += tx.up * height;
        corners[0] += tx.forward * distance;

        corners[1] = tx.position + (tx.right * width);
        corners[1] += tx.up * height;
        corners[1] += tx.forward * distance;

        corners[2] = tx.position - (tx.right * width);
        corners[2] -= tx.up * height;
        corners[2] += tx.forward * distance;

        corners[3] = tx.position + (tx.right * width);
        corners[3] -= tx.up * height;
        corners[3] += tx.forward * distance;

        return corners;
    }

    public float ReturnXAxisFov()
    {
        // Uses the vectors between the camera and the midpoints of the left and right edges, so
        // the result is the full horizontal field. It does not depend on mDistance. For 90 degrees
        // at 16:9 that is 2·atan(1.778) ≈ 121.28.
        mLeftVect = this.transform.position - (GetCorners(mDistance)[0] + GetCorners(mDistance)[2]) / 2;
        mRightVect = this.transform.position - (GetCorners(mDistance)[1] + GetCorners(mDistance)[3]) / 2;
        return (float)Math.Round(angle_360(mLeftVect, mRightVect), 2);
    }

    public float ReturnYAxisFov()
    {
        // Same as above, using the top and bottom edge midpoints, which gives back the vertical
        // field of view.
        mTopVect = this.transform.position - (GetCorners(mDistance)[0] + GetCorners(mDistance)[1]) / 2;
        mBottomVect = this.transform.position - (GetCorners(mDistance)[2] + GetCorners(mDistance)[3]) / 2;
        return (float)Math.Round(angle_360(mTopVect, mBottomVect), 2);
    }

    private Vector3 mLeftVect;
    private Vector3 mRightVect;
    private Vector3 mTopVect;
    private Vector3 mBottomVect;

    private float angle_360(Vector3 from_, Vector3 to_)
    {
        // For an unrotated camera facing +z, the cross product's z is 0, so the plain angle is
        // returned. A negative z yields the reflex angle instead.
        return (Vector3.Cross(from_, to_).z >= 0) ? Vector3.Angle(from_, to_) : 360 - Vector3.Angle(from_, to_);
    }

    public float fric = 40f;

    /// <summary>
    /// Distance of the plane that GetCorners builds.
    /// </summary>
    public float mDistance = 8.5f;
    
    /// <summary>
    /// 在半徑為-mDistanceMin、原點為球心的球面上，
    /// 攝影機能看到的水平範圍視角
    /// </summary>
    public float ReturnViewAngle()
    {
        return CaculateViewAngle(mCurrentScale * Mathf.Deg2Rad, -this.transform.localPosition.z, -mDistanceMin) * Mathf.Rad2Deg;
    }

    /// <param name="cameraFOVRad">fov度轉弧度</param>
    /// <param name="cameraFromCenterDistance">攝影機距離球心的距離</param>
    /// <param name="radius">半徑</param>
    public float CaculateViewAngle(float cameraFOVRad, float cameraFromCenterDistance, float radius)
    {
        // Law of sines for a ray leaving a point d behind the centre at half the field and meeting
        // radius R. With 90 degrees, d = 25 and R = 50 this gives 90 + 2·20.7 ≈ 131.4. With d = 0
        // it returns the field unchanged. If sin(fov/2)·d exceeds R, Asin yields NaN.
        return cameraFOVRad + 2 * Mathf.Asin(Mathf.Sin(cameraFOVRad / 2) * cameraFromCenterDistance / radius);
    }

    /// <summary>
    /// 在半徑為-mDistanceMin、原點為球心的球面上，拖拉後的旋轉角度
    /// </summary>
    /// <param name="cameraFOVRad_x">camera的Fov角度</param>
    /// <param name="cameraFOVRad_y">camera的Fov角度</param>
    /// <param name="dragDelta">拖拉的座標差</param>
    /// <param name="windowSize">視窗大小</param>
    public Vector2 CaculateDragAngle(float cameraFOVRad_x, float cameraFOVRad_y, Vector2 dragDelta, Vector2 windowSize)
    {
        // The x and y paths use the tangents of half the measured axis fields, for example
        // tan(60.64°) ≈ 1.778.
        cameraFOVRad_x = Mathf.Tan(ReturnXAxisFov() * Mathf.Deg2Rad / 2f);
        cameraFOVRad_y = Mathf.Tan(ReturnYAxisFov() * Mathf.Deg2Rad / 2f);

        float cameraFromCenterDistance = -this.transform.localPosition.z;
        float radius = -mDistanceMin;
        // The drag counts as if it started at screen centre. A drag of half the window width at
        // 121.28 degrees gives 2·atan(0.889) ≈ 83.3 degrees before mapping onto the sphere.
        float dragAngleX = Mathf.Atan(cameraFOVRad_x * dragDelta.x / windowSize.x) * 2;
        float angle_1_x = CaculateViewAngle(dragAngleX, cameraFromCenterDistance, radius) * Mathf.Rad2Deg;
        float dragAngleY = Mathf.Atan(cameraFOVRad_y * dragDelta.y / windowSize.y) * 2;
        // Kept in radians until the next line converts it.
        float angle_1_y = CaculateViewAngle(dragAngleY, cameraFromCenterDistance, radius);
        angle_1_y *= Mathf.Rad2Deg;
        return new Vector2(angle_1_x, angle_1_y);
    }
    /// <summary>
    /// 在半徑為-mDistanceMin、原點為球心的球面上，拖拉後的旋轉角度
    /// </summary>
    /// <param name="cameraFOVRad">camera的Fov角度</param>
    /// <param name="startPos">拖拉的起點</param>
    /// <param name="dragDelta">拖拉的座標差</param>
    /// <param name="windowSize">視窗大小</param>
    public Vector2 CaculateDragAngleVector2(Vector2 cameraFOVRad, Vector2 startPos, Vector2 dragDelta, Vector2 windowSize)
    {
        // Full measured fields in radians; the scalar overload below halves them itself.
        cameraFOVRad.x = ReturnXAxisFov() * Mathf.Deg2Rad;
        cameraFOVRad.y = ReturnYAxisFov() * Mathf.Deg2Rad;

        float cameraFromCenterDistance = -this.transform.localPosition.z;
        float radius = -mDistanceMin;
        // Each axis is handled independently by the six-argument overload.
        float angle_1_x = CaculateDragAngle(cameraFOVRad.x, startPos.x, dragDelta.x, windowSize.x, cameraFromCenterDistance, radius);
        float angle_1_y = CaculateDragAngle(cameraFOVRad.y, startPos.y, dragDelta.y, windowSize.y, cameraFromCenterDistance, radius);
        float finalAngle_x = angle_1_x * Mathf.Rad2Deg;
        angle_1_y *= Mathf.Rad2Deg;
        return new Vector2(finalAngle_x, angle_1_y);
    }

    public float CaculateDragAngle(float cameraFOVRad,
                               float startPos, float dragDelta, float windowSize,
                               float cameraFromCenterDistance, float radius)
    {
        // Both drag ends are measured as offsets from the window centre, so the result depends on
        // where the drag starts, not only on its length.
        float half = windowSize / 2;
        float startOffset = (startPos - half);
        float endOffset = (startPos + dragDelta - half);
        float angle_0 = Mathf.Atan(Mathf.Tan(cameraFOVRad / 2) * (startOffset) / (half));
        float angle_1 = Mathf.Atan(Mathf.Tan(cameraFOVRad / 2) * (endOffset) / (half));
        // Each pixel ray is mapped to its angle at the sphere centre. With window 1000, start 500,
        // delta 250 and a 90-degree field, angle_1 is 26.57 degrees. That is returned as-is when d
        // = 0, or as about 39.49 when d = 25 and R = 50.
        float finalAngle_0 = angle_0 + Mathf.Asin(Mathf.Sin(angle_0) * cameraFromCenterDistance / radius);
        float finalAngle_1 = angle_1 + Mathf.Asin(Mathf.Sin(angle_1) * cameraFromCenterDistance / radius);
        return finalAngle_1 - finalAngle_0;
    }
}
