/*
 * Rotates the attached object so that it follows the device's gyroscope attitude. At start,
 * AttachGyro turns the gyroscope on and sets its update interval to about 60 Hz. It then builds
 * the base orientation from the screen orientation, a horizontal-only calibration, the camera base
 * and the reference rotation, in that order, because each step reads fields set by the earlier
 * steps. Each frame, Update applies the reference rotation to the raw attitude, converts the
 * result to Unity's frame and corrects it for screen orientation and camera base, then eases
 * toward it.
 */
using UnityEngine;

public class GyroBase : MonoBehaviour
{
	[HideInInspector]
	public bool mEnablePatrol;

	protected const float lowPassFilterFactor = 0.25f;

	protected readonly Quaternion baseIdentity = Quaternion.Euler(90f, 0f, 0f);

	protected readonly Quaternion landscapeRight = Quaternion.Euler(0f, 0f, 90f);

	protected readonly Quaternion landscapeLeft = Quaternion.Euler(0f, 0f, -90f);

	protected readonly Quaternion upsideDown = Quaternion.Euler(0f, 0f, 180f);

	protected bool gyroEnabled = true;

	protected bool debug;

	protected Quaternion debugattitude;

	protected Quaternion cameraBase = Quaternion.identity;

	protected Quaternion calibration = Quaternion.identity;

	protected Quaternion baseOrientation = Quaternion.Euler(90f, 0f, 0f);

	protected Quaternion baseOrientationRotationFix = Quaternion.identity;

	protected Quaternion referanceRotation = Quaternion.identity;

	protected void Start()
	{
		AttachGyro();
	}

	protected virtual void Update()
	{
		if (gyroEnabled)
		{
			Quaternion attitude = Input.gyro.attitude;
			// The Slerp factor of 0.25 covers a quarter of the remaining angle each frame. A 40°
			// gap therefore shrinks to 30°, then 22.5°, which smooths sensor jitter.
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, cameraBase * (ConvertRotation(referanceRotation * attitude) * GetRotFix()), lowPassFilterFactor);
		}
	}

	private void AttachGyro()
	{
		gyroEnabled = true;
		Input.gyro.enabled = gyroEnabled;
		Input.gyro.updateInterval = 0.0167f;
		// This must run before UpdateCalibration, which reads baseOrientationRotationFix.
		ResetBaseOrientation();
		UpdateCalibration(onlyHorizontal: true);
		UpdateCameraBaseRotation(onlyHorizontal: true);
		// This runs last, because it combines the baseOrientation and calibration set just above.
		RecalculateReferenceRotation();
	}

	private void DetachGyro()
	{
		gyroEnabled = false;
	}

	protected void UpdateCalibration(bool onlyHorizontal)
	{
		if (onlyHorizontal)
		{
			Vector3 vector = Input.gyro.attitude * -Vector3.forward;
			// Flattening to the XY plane keeps only the tilt direction. If the device's forward
			// axis lies along z, the vector becomes zero, and FromToRotation cannot use that, so
			// calibration falls back to identity.
			vector.z = 0f;
			if (vector == Vector3.zero)
			{
				calibration = Quaternion.identity;
			}
			else
			{
				calibration = Quaternion.FromToRotation(baseOrientationRotationFix * Vector3.up, vector);
			}
		}
		else
		{
			calibration = Input.gyro.attitude;
		}
	}

	protected void UpdateCameraBaseRotation(bool onlyHorizontal)
	{
		if (onlyHorizontal)
		{
			Vector3 forward = base.transform.forward;
			// Dropping y keeps only the heading. When the object looks straight up or down, the
			// heading is undefined, so cameraBase falls back to identity.
			forward.y = 0f;
			if (forward == Vector3.zero)
			{
				cameraBase = Quaternion.identity;
			}
			else
			{
				cameraBase = Quaternion.FromToRotation(Vector3.forward, forward);
			}
		}
		else
		{
			cameraBase = base.transform.rotation;
		}
	}

	protected static Quaternion ConvertRotation(Quaternion q)
	{
		// Negating z and w mirrors the rotation along the z axis, which turns gyroscope attitudes
		// into the handedness Unity uses.
		return new Quaternion(q.x, q.y, 0f - q.z, 0f - q.w);
	}

	protected Quaternion GetRotFix()
	{
		if (Screen.orientation == ScreenOrientation.Portrait)
		{
			return Quaternion.identity;
		}
		if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeLeft)
		{
			return landscapeLeft;
		}
		if (Screen.orientation == ScreenOrientation.LandscapeRight)
		{
			return landscapeRight;
		}
		if (Screen.orientation == ScreenOrientation.PortraitUpsideDown)
		{
			return upsideDown;
		}
		return Quaternion.identity;
	}

	protected void ResetBaseOrientation()
	{
		baseOrientationRotationFix = GetRotFix();
		baseOrientation = baseOrientationRotationFix * baseIdentity;
	}

	protected void RecalculateReferenceRotation()
	{
		// This equals the inverse of calibration * baseOrientation, so multiplying it onto the
		// attitude undoes both at once.
		referanceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
	}

	protected static Quaternion ReadGyroscopeRotation()
	{
		return new Quaternion(0.5f, 0.5f, -0.5f, 0.5f) * Input.gyro.attitude * new Quaternion(0f, 0f, 1f, 0f);
	}
}
