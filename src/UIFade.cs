/*
 * Fades a CanvasGroup toward a target alpha of 0 or 1, set by UIShow or UIHide, and blocks
 * raycasts only while shown. The last instance to wake becomes the static Instance.
 */
using UnityEngine;

public class UIFade : MonoBehaviour {

	public float fadeSpeed = 3.0f;
	float alpha=1.0f;
	CanvasGroup canvasGroup;

	private static UIFade instance;
	public static UIFade Instance
	{
		get{
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
		canvasGroup = gameObject.GetComponent<CanvasGroup>();
		UIHide();
	}

	void Start()
	{
	
	}

	void Update()
	{
		if (alpha != canvasGroup.alpha)
		{
			canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, alpha,  fadeSpeed * Time.deltaTime);
			// Lerp never lands exactly on the target, so the alpha snaps to it once within 0.01.
			if(Mathf.Abs(alpha - canvasGroup.alpha) <= 0.01f)
			{
				canvasGroup.alpha = alpha;
			}
		}
	}

	public void UIShow()
	{
		alpha = 1;
		canvasGroup.blocksRaycasts = true;
	}

	public void UIHide()
	{
		alpha = 0;
		canvasGroup.blocksRaycasts = false;
	}



}
