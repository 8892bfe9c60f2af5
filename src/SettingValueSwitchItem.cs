using HardwareInterface;
using UnityEngine;

public class SettingValueSwitchItem : SettingValueBaseItem
{
	public MultiStateButton _Check;

	protected override void SetValue(string value)
	{
		if (base._RepresentativeValue == value)
		{
			_Check.SetSwitchState(0);
		}
		else
		{
			_Check.SetSwitchState(1);
		}
	}

	/// <summary>
	/// objs must hold the title localization key, this row's value and the parent data, in that
	/// order; fewer entries or other types throw.
	/// </summary>
	public override void SetData(params object[] objs)
	{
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
		// The state flips before the base handler runs, so it sees the new state; states other
		// than 0 and 1 are left as they are.
		if (_Check._CurrentState == 0)
		{
			_Check.SetSwitchState(1);
		}
		else if (_Check._CurrentState == 1)
		{
			_Check.SetSwitchState(0);
		}
		// The base handler stores and sends the value of the new state, the first value for off and
		// the second for on; this item's own value is put back for SetValue.
		string value = base._RepresentativeValue;
		base._RepresentativeValue = base._ParentData._ValueList[GetToggleOnOff() ? 1 : 0];
		base.OnMainClick();
		base._RepresentativeValue = value;
	}

	protected override void OnCmdValueChange(CmdValueChangeMsg msg)
	{
	}
}
