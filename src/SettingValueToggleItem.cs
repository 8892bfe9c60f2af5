/*
 * Two-state toggle whose title switches between the off text from SetData and the optional on text
 * from SetDataOn. SetValue shows the off state when the value passed in equals this item's
 * representative value, and the on state otherwise. Clicking from off to on forwards the click to
 * _ValueItemWhenOn if one is set. The base click handler runs only when switching from on to off.
 */
using UnityEngine;

public class SettingValueToggleItem : SettingValueBaseItem
{
	public MultiStateButton _Check;

	public SettingValueBaseItem _ValueItemWhenOn;

	private string _OnLocalizeText;

	private string _OffLocalizeText;

	protected override void SetValue(string value)
	{
		if (base._RepresentativeValue == value)
		{
			if ((bool)_Title)
			{
				_Title.SetLocalizationName(_OffLocalizeText);
			}
			_Check.SetState(0);
		}
		else
		{
			// The on text is optional. When it is empty, the title keeps its current text.
			if ((bool)_Title && !string.IsNullOrEmpty(_OnLocalizeText))
			{
				_Title.SetLocalizationName(_OnLocalizeText);
			}
			_Check.SetState(1);
		}
	}

	public void SetDataOn(string onLocalizeText)
	{
		_OnLocalizeText = onLocalizeText;
	}

	public override void SetData(params object[] objs)
	{
		// objs is expected as [off title, representative value, parent data]. Other types make the
		// casts throw.
		_OffLocalizeText = (string)objs[0];
		if ((bool)_Title)
		{
			_Title.SetLocalizationName((string)objs[0]);
		}
		base._RepresentativeValue = (string)objs[1];
		base._ParentData = (SettingItemBase.SettingItemData)objs[2];
	}

	public bool GetToggleOnOff()
	{
		if (_Check._CurrentState != 0)
		{
			return true;
		}
		return false;
	}

	public override void OnMainClick()
	{
		if (_Check._CurrentState == 0)
		{
			if ((bool)_Title && !string.IsNullOrEmpty(_OnLocalizeText))
			{
				_Title.SetLocalizationName(_OnLocalizeText);
			}
			_Check.SetState(1);
			// Without a linked item, turning the toggle on changes only the visuals and calls no
			// click handler.
			if ((bool)_ValueItemWhenOn)
			{
				_ValueItemWhenOn.OnMainClick();
			}
		}
		else if (_Check._CurrentState == 1)
		{
			if ((bool)_Title)
			{
				_Title.SetLocalizationName(_OffLocalizeText);
			}
			_Check.SetState(0);
			base.OnMainClick();
		}
	}
}
