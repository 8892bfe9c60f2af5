/*
 * Mirrors the GameObject it sits on through its local scale, combining a vertical flip, a
 * horizontal flip and a camera flip that inverts both axes. FlipX and FlipY store their flag and
 * rebuild the scale from all three stored flags, so they can be called in any order. FlipCamera
 * sets the scale without looking at the other two flags. Disabling clears every flag and enabling
 * reapplies FlipY, so after a disable the object comes back at scale (1,1,1).
 */
using UnityEngine;

public class MeshController : MonoSingleton<MeshController>
{
    public bool _FlipY;

    public bool _FlipX;

    private bool _FlipCamere;

    public override void Awake()
    {
    }

    private void OnEnable()
    {
        FlipY(_FlipY);
    }

    private void OnDisable()
    {
        _FlipY = false;
        _FlipX = false;
        _FlipCamere = false;
    }

    public void ShowOrHide(bool b)
    {
        base.gameObject.SetActive(b);
    }

    /// <summary>
    /// Sets only (-1,-1,1) or (1,1,1); the X and Y flags are folded back in by the next FlipX or
    /// FlipY call.
    /// </summary>
    public void FlipCamera(bool b)
    {
        _FlipCamere = b;
        if (b)
        {
            base.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
        }
        else
        {
            base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void FlipY(bool b)
    {
        _FlipY = b;
        // With the camera flipped each result is the unflipped one with X and Y both negated:
        // FlipY(true) without _FlipX gives (-1,1,1) instead of (1,-1,1), and with both flags set
        // the two inversions cancel to (1,1,1).
        if (_FlipCamere)
        {
            if (b)
            {
                if (_FlipX)
                {
                    base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    base.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
                }
            }
            else if (_FlipX)
            {
                base.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
            }
            else
            {
                base.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
            }
        }
        else if (b)
        {
            if (_FlipX)
            {
                base.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
            }
            else
            {
                base.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
            }
        }
        else if (_FlipX)
        {
            base.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        else
        {
            base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }

    public void FlipX(bool b)
    {
        _FlipX = b;
        // Same table as FlipY keyed on the stored _FlipY, so both methods produce one scale for
        // any given set of flags.
        if (_FlipCamere)
        {
            if (b)
            {
                if (_FlipY)
                {
                    base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    base.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
                }
            }
            else if (_FlipY)
            {
                base.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
            else
            {
                base.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
            }
        }
        else if (b)
        {
            if (_FlipY)
            {
                base.gameObject.transform.localScale = new Vector3(-1f, -1f, 1f);
            }
            else
            {
                base.gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
            }
        }
        else if (_FlipY)
        {
            base.gameObject.transform.localScale = new Vector3(1f, -1f, 1f);
        }
        else
        {
            base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        }
    }
}
