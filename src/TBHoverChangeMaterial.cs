/*
 * Swaps this object's renderer material to hoverMaterial when a finger hover enters, then restores
 * the material captured at Start.
 */
using UnityEngine;

public class TBHoverChangeMaterial : MonoBehaviour {
	public Material	hoverMaterial;
	
	private Material	normalMaterial;
	
	void Start()
	{
		normalMaterial = GetComponent<Renderer>().sharedMaterial;
	}
	
	void OnFingerHover(FingerHoverEvent e)
	{
		if (e.Phase == FingerHoverPhase.Enter)
		{
			GetComponent<Renderer>().sharedMaterial = hoverMaterial;
		}
		else
		{
			// Any hover phase other than Enter restores it.
			GetComponent<Renderer>().sharedMaterial = normalMaterial;
		}
	}
}
