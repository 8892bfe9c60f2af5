using HardwareInterface.PIPlayer;
using UnityEngine;

/// <summary>
/// Turns the pano sphere: drags yaw and pitch it, patrol yaws it by itself, and it slows down after a drag.
/// </summary>
public class SphereController : MonoBehaviour
{
    public bool mIsFishMode = false;
    public bool mEnablePatrol = false;
    // Degrees per pixel of drag, set by the mode before each drag.
    public float mSpeed = 0.1f;
    // The absolute yaw in degrees.
    public float mManualTotalYaw = 0f;
    public float mMaxPitch = 90f;
    public float mDamping = 5f;

    private float mPitch = 0f;
    private Vector2 mVelocity = Vector2.zero;

    private void OnEnable()
    {
        mManualTotalYaw = 0f;
        mPitch = 0f;
        mVelocity = Vector2.zero;
        Apply();
    }

    // null: no drag, or one that began over the UI.
    public void OnDrag(DragGesture gesture)
    {
        if (gesture == null)
        {
            mVelocity = Vector2.zero;
            return;
        }
        if (gesture.Phase == ContinuousGesturePhase.Updated)
        {
            Turn(gesture.DeltaMove.x * mSpeed, -gesture.DeltaMove.y * mSpeed);
            mVelocity = Time.deltaTime > 0f ? gesture.DeltaMove * mSpeed / Time.deltaTime : Vector2.zero;
        }
    }

    public void OnSimpleFingerDown(object v)
    {
        mVelocity = Vector2.zero;
    }

    private void Turn(float yaw, float pitch)
    {
        mManualTotalYaw += yaw;
        mPitch = Mathf.Clamp(mPitch + pitch, -mMaxPitch, mMaxPitch);
    }

    private void Update()
    {
        if (mEnablePatrol)
        {
            // 4 × the patrol speed in degrees a second, as the gyro sphere turns.
            mManualTotalYaw += Time.deltaTime * 4f * PiPlayerService.mInstance.mPatrolSpeed;
            mVelocity = Vector2.zero;
        }
        else if (mVelocity.sqrMagnitude > 0.0001f)
        {
            Turn(mVelocity.x * Time.deltaTime, -mVelocity.y * Time.deltaTime);
            mVelocity = Vector2.Lerp(mVelocity, Vector2.zero, Time.deltaTime * mDamping);
        }
        Apply();
    }

    private void Apply()
    {
        transform.localRotation = Quaternion.Euler(mPitch, mManualTotalYaw, 0f);
    }
}
