/*
 * At start, links every active ScrollCurveSizeItem below it to this shared scale curve. On
 * ProcessScale, it has each of those items rescale itself.
 */
using UnityEngine;

public class ScrollCurveSize : MonoBehaviour {
    public AnimationCurve ScaleCurve;

    // Use this for initialization
    void Start () {
        foreach (ScrollCurveSizeItem item in this.GetComponentsInChildren<ScrollCurveSizeItem> () )
        {
            item.Parent = this;
        }
    }

    public void ProcessScale()
    {
        foreach (ScrollCurveSizeItem item in this.GetComponentsInChildren<ScrollCurveSizeItem>())
        {
            item.ProcessScale();
        }
    }
}
