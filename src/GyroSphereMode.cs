using UnityEngine;

/// <summary>
/// Panorama mode that splits one drag between two objects. Vertical movement pitches the
/// camera-side GyroController, and horizontal movement yaws the GyroSphere. The sign of the
/// sphere's localScale carries the horizontal and vertical flips. In compare mode the main camera
/// is narrowed to the left half of the screen, and Update copies its rotation and field of view
/// onto the tagged compare camera, and the sphere's rotation and scale onto the tagged compare
/// mesh.
/// </summary>
public class GyroSphereMode : PanoModeBase
{
	private GyroController	_GyroCameraController;
	private GyroSphere	_GyroSphereController;
	private CameraFovController _CameraFovController;

    protected GameObject mCompareCamera;
    protected GameObject mCompareMesh;


    /// <summary>
    /// Camerav1 and Spherev1 are the decay rates FixedUpdate uses to ease _Cameraspeed and
    /// _Spherespeed toward zero.
    /// </summary>
    public float Camerav1 = 8.0f;
    public float Camerav2 = 0.01f;
    public float Spherev1 = 2.0f;
    public float Spherev2 = 0.01f;

    /// <summary>
    /// Overwritten on every drag update with mCurrentScale / 600, so a value set in the inspector
    /// does not persist. For example, mCurrentScale 300 gives 0.5, so a delta of 20 adds 10.
    /// </summary>
    public float DragSpeed = 1.0f;
    private float _Cameraspeed;
    private float _Spherespeed;

    public enum EGyroScene
    {
        EGS_PREVIEW = 0,
        EGS_LIVE = 1,
        EGS_PLAY = 2
    }

    protected override void Awake()
    {
        PlayerPrefs.SetInt("FileWidth", 4096);
        PlayerPrefs.SetInt("FileHeight", 2048);
        PlayerPrefs.SetInt("FileWidth_Compare", 4096);
        PlayerPrefs.SetInt("FileHeight_Compare", 2048);

        // Passing true includes inactive children. Indexing [0] throws if no such component
        // exists, so all three controllers must be somewhere under this object.
        _GyroCameraController = this.gameObject.GetComponentsInChildren<GyroController>(true)[0];
        _GyroSphereController = this.gameObject.GetComponentsInChildren<GyroSphere>(true)[0];
        _CameraFovController = this.gameObject.GetComponentsInChildren<CameraFovController>(true)[0];

        mCompareCamera = GameObject.FindWithTag("FullCamera_Compare");
        mCompareMesh = GameObject.FindWithTag("SphereMesh_Compare");

        // Runs after the sphere reference is set, because FlipY only rescales when
        // _GyroSphereController is present.
        FlipY(_FlipY);
    }

	protected override void OnEnable() {
		base.OnEnable();

        // Reapplies the shared static compare flag on every enable so the viewport matches it.
        if (PanoModeBase._IsCompareMode)
        {
            SetCompareView(true);
            SetCompareMode(true);
        }
        else
        {
            SetCompareView(false);
            SetCompareMode(false);
        }
        // EnablePatrol only pushes the flag while this object is active, so it is copied here as
        // well to catch changes made while disabled.
        _GyroCameraController.mEnablePatrol = PanoModeBase.mEnablePatrol;
        _GyroSphereController.mEnablePatrol = PanoModeBase.mEnablePatrol;
    }

	protected override void OnDisable() {
		base.OnDisable();
	}

	/// <summary>
	/// The sphere scale is plus or minus 3.5 per axis. x is negative when flipped horizontally, y
	/// is negative when flipped vertically, and z stays 3.5. The other flag is read to keep its
	/// axis, so FlipY(true) with _FlipX set gives (-3.5, -3.5, 3.5).
	/// </summary>
	public override void FlipY(bool b) {
		base.FlipY(b);

		if(b) {
            if(_GyroSphereController) {
			    if(_FlipX) _GyroSphereController.gameObject.transform.localScale = new Vector3(-3.5f, -3.5f, 3.5f);
			    else _GyroSphereController.gameObject.transform.localScale = new Vector3(3.5f, -3.5f, 3.5f);
		    }
		}
		else {
            if(_GyroSphereController) {
			    if(_FlipX) _GyroSphereController.gameObject.transform.localScale = new Vector3(-3.5f, 3.5f, 3.5f);
			    else _GyroSphereController.gameObject.transform.localScale = new Vector3(3.5f, 3.5f, 3.5f);
            }
		}
	}

	/// <summary>
	/// Mirrors FlipY, reading _FlipY to preserve the y sign.
	/// </summary>
	public override void FlipX(bool b) {
		base.FlipX(b);

		if(b) {
            if(_GyroSphereController) {
			    if(_FlipY) _GyroSphereController.gameObject.transform.localScale = new Vector3(-3.5f, -3.5f, 3.5f);
			    else _GyroSphereController.gameObject.transform.localScale = new Vector3(-3.5f, 3.5f, 3.5f);
            }
		}
		else {
            if(_GyroSphereController) {
			    if(_FlipY) _GyroSphereController.gameObject.transform.localScale = new Vector3(3.5f, -3.5f, 3.5f);
			    else _GyroSphereController.gameObject.transform.localScale = new Vector3(3.5f, 3.5f, 3.5f);
            }
		}
	}

	public override void SetCompareMode(bool b) {
        // While inactive, neither the static flag nor the viewport changes; OnEnable reapplies the
        // state later.
        if (this.gameObject.activeInHierarchy)
        {
            if (b)
            {
                PanoModeBase._IsCompareMode = true;
                // Normalized viewport covering the left half at full height, leaving the right
                // half to other cameras.
                _CameraFovController._ControlCamera.rect = new Rect(0, 0, 0.5f, 1);

            }
            else
            {
                PanoModeBase._IsCompareMode = false;
                _CameraFovController._ControlCamera.rect = new Rect(0, 0, 1, 1);
            }
        }
	}

	public override void OnDrag(DragGesture gesture)
	{
		if(gesture == null) {
            return;
        }

		// In patrol only vertical drag is used, through AddYPitch and without inversion. Otherwise
		// vertical drag is negated into manual pitch and horizontal drag becomes sphere yaw.
		if(mEnablePatrol) {
            if (gesture.Phase == ContinuousGesturePhase.Updated && _GyroCameraController) {
                DragSpeed = _CameraFovController.mCurrentScale / 600.0f;
                _GyroCameraController.AddYPitch(gesture.LastDelta.y * DragSpeed);
			}
		}
		else {
            switch(gesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    break;

                case ContinuousGesturePhase.Updated:
                    if(_GyroCameraController) {
                        DragSpeed = _CameraFovController.mCurrentScale / 600.0f;
                        _GyroCameraController.AddManualPitch(-gesture.LastDelta.y * DragSpeed);
                    }

                    if(_GyroSphereController) {
                        DragSpeed = _CameraFovController.mCurrentScale / 600.0f;
                        _GyroSphereController.AddManualYaw(gesture.LastDelta.x * DragSpeed);
                    }
                    break;

                case ContinuousGesturePhase.Ended:
                    break;

                default:
                    break;
            }
		}
	}

    public override void OnPinch(PinchGesture gesture)
    {
        if(_CameraFovController) {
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
        // Mirroring runs every frame after base.Update, so the compare view follows both the gyro
        // and the drags.
        if (PanoModeBase._IsCompareMode)
        {
            if (_CameraFovController != null && _GyroSphereController != null)
            {
                mCompareCamera.transform.rotation = _CameraFovController.transform.rotation;
                mCompareCamera.GetComponentInChildren<Camera>().fieldOfView = _CameraFovController._ControlCamera.fieldOfView;
                mCompareMesh.transform.rotation = _GyroSphereController.transform.rotation;
                mCompareMesh.transform.localScale = _GyroSphereController.transform.localScale;
            }
        }
    }

    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime is the fixed step. With Camerav1 8 and a step of 0.02,
    /// each step keeps 84% of the speed, and the remainder is added as pitch or yaw, producing an
    /// easing tail.
    /// </summary>
    void FixedUpdate()
    {
        _Cameraspeed = Mathf.Lerp(_Cameraspeed, 0, Time.deltaTime * Camerav1);
        _Spherespeed = Mathf.Lerp(_Spherespeed, 0, Time.deltaTime * Spherev1);
        if (_GyroCameraController)
        {
            _GyroCameraController.AddManualPitch(_Cameraspeed);
        }
        if (_GyroSphereController)
        {
            _GyroSphereController.AddManualYaw(_Spherespeed);
        }
    }

    /// <summary>
    /// The static flag is stored even when inactive; it reaches the controllers now if active, or
    /// on the next OnEnable.
    /// </summary>
    public override void EnablePatrol(bool b)
    {
        base.EnablePatrol(b);
        PanoModeBase.mEnablePatrol = b;

        if (this.gameObject.activeInHierarchy)
        {
            _GyroCameraController.mEnablePatrol = PanoModeBase.mEnablePatrol;
            _GyroSphereController.mEnablePatrol = PanoModeBase.mEnablePatrol;
        }
    }

    /// <summary>
    /// Pushes the gyroscope switch into each controller's isbool without checking whether this
    /// object is active.
    /// </summary>
    public override void EnableGyroscope(bool b)
    {
        base.EnableGyroscope(b);
        _GyroCameraController.isbool = b;
        _GyroSphereController.isbool = b;
    }
}
