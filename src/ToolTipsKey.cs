/*
 * Each frame, picks which localization key this tooltip exposes: entry 1 while the attached
 * MultiStateButton is in a non-zero state, otherwise entry 0.
 */
using UnityEngine;

public class ToolTipsKey : MonoBehaviour {

	MultiStateButton mMultiBtn;
	[HideInInspector]
	public string mLocalizedKey;
	public System.Collections.Generic.List<string> mTipKey;
	public bool mIsLeft;

	void Start () {
		mMultiBtn = gameObject.GetComponent<MultiStateButton>();
	}
	void Update () {
		if(mMultiBtn != null)
		{
			if(mMultiBtn._CurrentState != 0)
			{
				// With only one entry, a non-zero state keeps whatever key was set before.
				if(mTipKey.Count > 1)
				{
					mLocalizedKey = mTipKey[1];
				}
			}
			else
			{
				mLocalizedKey = mTipKey[0];
			}
		}
		else
		{
			mLocalizedKey = mTipKey[0];
		}
	}
}
