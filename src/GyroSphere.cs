/*
 * Turns the object about y by integrating the gyroscope's rotation rate and adding manual yaw. In
 * patrol mode, it spins at a speed taken from PiPlayerService instead. OnResetRotation repeats the
 * OnEnable reset for callers outside Unity's enable cycle.
 */
using HardwareInterface.PIPlayer;
using UnityEngine;

public class GyroSphere : GyroBase
{
	private float mGyroTotalYaw;

	[HideInInspector]
	public float mManualTotalYaw;

	private float deltaTime;

	private Quaternion targetRotation;

	private float TotoalYaw;

	public bool isbool = true;

	protected void OnEnable()
	{
		base.transform.localRotation = Quaternion.identity;
		mGyroTotalYaw = 0f;
		mManualTotalYaw = 0f;
		deltaTime = 0f;
	}

	public void OnResetRotation()
	{
		base.transform.localRotation = Quaternion.identity;
		mGyroTotalYaw = 0f;
		mManualTotalYaw = 0f;
		deltaTime = 0f;
	}

	protected override void Update()
	{
		if (mEnablePatrol)
		{
			// This spins by 4 × mPatrolSpeed degrees per second. A speed of 5 turns the object
			// 20°/s about its own y axis.
			base.transform.Rotate(new Vector3(0f, Time.deltaTime * 4f * PiPlayerService.mInstance.mPatrolSpeed, 0f));
			return;
		}
		if (isbool)
		{
			if (!gyroEnabled)
			{
				// While the gyroscope is flagged off, the gyro yaw restarts from zero every frame.
				// Only this frame's rate plus manual yaw then counts.
				mGyroTotalYaw = 0f;
			}
			// Each frame moves 10% toward the latest unscaled frame time, which smooths the
			// integration step against spikes.
			deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
			// The factor 60/(1/deltaTime) simplifies to 60 × deltaTime. At 0.02 s frames it is
			// 1.2, so a rate of 1 adds 1.2 to the yaw.
			mGyroTotalYaw += Input.gyro.rotationRateUnbiased.y * (60f / (1f / deltaTime));
			TotoalYaw = mGyroTotalYaw + mManualTotalYaw;
			Quaternion yawRotation = Quaternion.Euler(new Vector3(0f, TotoalYaw, 0f));
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, yawRotation * GetRotFix(), lowPassFilterFactor);
		}
		else
		{
			// With isbool false, the gyro yaw stays frozen at its last value while manual yaw
			// still applies.
			TotoalYaw = mGyroTotalYaw + mManualTotalYaw;
			Quaternion yawRotation = Quaternion.Euler(new Vector3(0f, TotoalYaw, 0f));
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, yawRotation * GetRotFix(), lowPassFilterFactor);
		}
	}

	public void AddManualYaw(float deltayaw)
	{
		mManualTotalYaw += deltayaw;
	}
}
