/*
 * Base behaviour for settings menus that wires back handling and hardware value messages while the
 * menu is enabled. Subclasses override OnBack and OnCmdValueChange, and any override of OnEnable
 * or OnDisable should call the base so the subscriptions stay paired.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingBaseMenu : MonoBehaviour
{	
	public LocalizedText _Title;
	public Button _BackBtn;
	public Transform _MainContentTrans;
	
	public GameObject _BarPrefab;

	protected virtual void Start()
	{
	}
		
	protected virtual void OnDestroy()
	{
	}	
	
	protected virtual void OnEnable()
	{
		MonoSingleton<AppMain>.Instance.PushOnBack(OnBack);
		_BackBtn.onClick.AddListener(OnBack);
		
		CoreFramework.Message.AddListener<HardwareInterface.CmdValueChangeMsg>(OnCmdValueChange);
	}
	
	protected virtual void OnDisable()
	{
		_BackBtn.onClick.RemoveListener(OnBack);

		CoreFramework.Message.RemoveListener<HardwareInterface.CmdValueChangeMsg>(OnCmdValueChange);
	}
	
	protected virtual void OnBack()
	{
	}
	
	protected virtual void OnCmdValueChange(HardwareInterface.CmdValueChangeMsg msg)
	{
	}
}
