/*
 * Scales its first child from the parent's curve, read at this item's world x position multiplied
 * by the canvas scaler's width-or-height match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollCurveSizeItem : MonoBehaviour {

    [HideInInspector]
    public ScrollCurveSize Parent;
    Transform Child;
    RectTransform RectTrans;
    public float SizeBase = 1.0f;
    public CanvasScaler ParentCanvasScaler;

    // Use this for initialization
    void Start () {
        Child = this.transform.GetChild(0);
        RectTrans = this.gameObject.GetComponent<RectTransform> ();
        ParentCanvasScaler = this.gameObject.GetComponentInParent<CanvasScaler>();
    }

    public void ProcessScale()
    {
        if (Parent != null) {
            float scale = Parent.ScaleCurve.Evaluate (RectTrans.position.x * ParentCanvasScaler.matchWidthOrHeight) * SizeBase;
            // Clamping keeps the child between 0.53 and full size; a curve value of 1.2 with
            // SizeBase 1 gives 1.
            scale = Mathf.Clamp (scale, 0.53f, 1f);
            Child.transform.localScale = Vector3.one * scale;
        }
    }

    public void UpdateSize()
    {
    }
}
