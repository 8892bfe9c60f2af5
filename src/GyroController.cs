/*
 * Drives the object's pitch from accumulated totals instead of the gyroscope attitude. Outside
 * patrol mode, it applies the negated sum of gyro and manual pitch. In patrol mode, it applies
 * mManualYPitch unnegated. Both paths ease toward the target like the base class.
 */
using HardwareInterface.PIPlayer;
using UnityEngine;

public class GyroController : GyroBase
{
	private float mGyroTotalPitch;

	private float mManualTotalPitch;

	private float mManualYPitch;

	private float deltaTime;

	private Quaternion targetRotation;

	public bool isbool = true;

	protected void OnEnable()
	{
		// Resetting every total on enable makes a re-enabled object start level.
		base.transform.localRotation = Quaternion.identity;
		mGyroTotalPitch = 0f;
		mManualTotalPitch = 0f;
		deltaTime = 0f;
		mManualYPitch = 0f;
	}

	protected override void Update()
	{
		if (mEnablePatrol)
		{
			Quaternion patrolRotation = Quaternion.Euler(new Vector3(mManualYPitch, 0f, 0f));
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, patrolRotation * GetRotFix(), lowPassFilterFactor);
			return;
		}
		// For example, AddManualPitch(10) called twice gives a target of -20° about x.
		Quaternion pitchRotation = Quaternion.Euler(new Vector3(0f - (mGyroTotalPitch + mManualTotalPitch), 0f, 0f));
		base.transform.rotation = Quaternion.Slerp(base.transform.rotation, pitchRotation * GetRotFix(), lowPassFilterFactor);
	}

	public void AddManualPitch(float deltapitch)
	{
		mManualTotalPitch += deltapitch;
	}

	public void AddYPitch(float deltapitch)
	{
		mManualYPitch += deltapitch;
	}
}
