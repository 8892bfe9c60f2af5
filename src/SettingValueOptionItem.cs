/*
 * Shows the check mark and the selected text color only while the value passed in equals this
 * item's representative value.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingValueOptionItem : SettingValueBaseItem
{
	public Image _Check;

	public Color _TextSelectColor;

	public Color _TextNotSelectColor;

	protected override void SetValue(string value)
	{
		if (base._RepresentativeValue == value)
		{
			_Check.gameObject.SetActive(true);
			_Title.color = _TextSelectColor;
		}
		else
		{
			_Check.gameObject.SetActive(false);
			_Title.color = _TextNotSelectColor;
		}
	}
}
