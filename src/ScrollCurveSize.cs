using UnityEngine;

public class ScrollCurveSize : MonoBehaviour {
    public AnimationCurve ScaleCurve;

    // Use this for initialization
    void Start () {
        // Only children active at Start get linked; ProcessScale skips items without a Parent.
        foreach (ScrollCurveSizeItem i in this.GetComponentsInChildren<ScrollCurveSizeItem> () )
        {
            i.Parent = this;
        }
    }

    /// <summary>
    /// Rescales every active item from its current position.
    /// </summary>
    public void ProcessScale()
    {
        foreach (ScrollCurveSizeItem i in this.GetComponentsInChildren<ScrollCurveSizeItem>())
        {
            i.ProcessScale();
        }
    }
}
