using UnityEngine;

/// <summary>
/// One display mode of a pano view (a child named after its EPANOMESHMODE). The view hands it the gestures.
/// </summary>
public class PanoModeBase : MonoBehaviour
{
    // Shared by every mode of both views.
    public static bool mEnablePatrol = false;
    public static bool _IsCompareMode = false;

    protected bool _FlipX = false;
    protected bool _FlipY = false;

    protected virtual void Awake() { }
    protected virtual void OnEnable() { }
    protected virtual void OnDisable() { }
    protected virtual void Update() { }

    public virtual void FlipX(bool b) { _FlipX = b; }
    public virtual void FlipY(bool b) { _FlipY = b; }

    public virtual void ResetFlipXY()
    {
        _FlipX = false;
        _FlipY = false;
    }

    public virtual void EnablePatrol(bool b) { mEnablePatrol = b; }
    public virtual void SetXRotate(float rot) { }
    public virtual void SetZRotate(float rot) { }
    public virtual void UpdatePositionRaw() { }
    public virtual void SetCompareMode(bool b) { _IsCompareMode = b; }
    public virtual void EnableGyroscope(bool b) { }

    // Shows or hides the second panorama of the compare view: its camera and its sphere.
    public void SetCompareView(bool b)
    {
        foreach (GameObject go in Resources.FindObjectsOfTypeAll<GameObject>())
        {
            if (go.CompareTag("FullCamera_Compare") || go.CompareTag("SphereMesh_Compare"))
                go.SetActive(b);
        }
    }

    public virtual void OnDrag(DragGesture gesture) { }
    public virtual void OnPinch(PinchGesture gesture) { }
    public virtual void OnTap(TapGesture gesture) { }
    public virtual void OnDoubleTap(TapGesture gesture) { }
    public virtual void OnSimpleFingerDown(object v) { }
    public virtual void OnSimpleFingerUp(object v) { }
}
