using UnityEngine;

/// <summary>
/// Pans the flat panorama under its camera: a drag moves the plane, which wraps round horizontally.
/// </summary>
public class ScrollPlaneMeshController : MonoBehaviour
{
    public Camera _PlaneCamera;
    // World units per pixel of drag.
    public float mSpeed = 0.05f;
    public float mWrapWidth = 0f;

    private void Awake()
    {
        if (_PlaneCamera == null)
            _PlaneCamera = GetComponentInChildren<Camera>(true);
    }

    // null: no drag, or one that began over the UI.
    public void OnDrag(DragGesture gesture)
    {
        if (gesture == null || gesture.Phase != ContinuousGesturePhase.Updated)
            return;
        Vector3 position = transform.localPosition;
        position.x += gesture.DeltaMove.x * mSpeed;
        if (mWrapWidth > 0f)
            position.x = Mathf.Repeat(position.x + mWrapWidth / 2f, mWrapWidth) - mWrapWidth / 2f;
        transform.localPosition = position;
    }

    public void OnSimpleFingerDown(object v)
    {

    }

    public void OnSimpleFingerUp(object v)
    {

    }
}
