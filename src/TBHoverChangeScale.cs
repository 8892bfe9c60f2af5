/*
 * Enlarges this object while a finger hovers over it, then restores the scale recorded at Start.
 */
using UnityEngine;

public class TBHoverChangeScale : MonoBehaviour
{
	public float		hoverScaleFactor = 1.5f;		
	
	private Vector3					originalScale = Vector3.one;	
	
	void Start()
	{
		originalScale = transform.localScale;
	}
	
	void OnFingerHover(FingerHoverEvent e)
	{
		if (e.Phase == FingerHoverPhase.Enter)
		{
			// With the default factor 1.5, a scale of (2,2,2) becomes (3,3,3).
			transform.localScale =  hoverScaleFactor * originalScale;
		}
		else
		{
			transform.localScale =  originalScale;
		}
	}
}
