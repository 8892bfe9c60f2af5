/*
 * Base for one entry of a UIItemCollection. It holds an arbitrary data object and marks itself as
 * the parent's current selection when its Button is clicked or its Toggle changes. Drag deltas are
 * passed on to the parent collection.
 */
using UnityEngine;
using UnityEngine.UI;
using CoreFramework;


public class UIItemBase : UIView
{
    [HideInInspector]
	public Selectable _Selectable;
    [HideInInspector]
    public UIItemCollection _ParentCollection = null;
    private object _Data = null;

    

    protected override void Start()
    {
        _Selectable = GetComponent<Selectable>();
        SetOnClickCallback();
    }

    protected virtual void Update()
    {
        
    }
    public void SetData(object data)
    {
        _Data = data;
    }
    
    public void EnableEvent(bool enable)
    {
        var cols = GetComponentsInChildren<Collider>();
        foreach (var item in cols)
        {
            item.enabled = enable;
        }
    }
    
    /// <summary>
    /// RemoveAllListeners drops only runtime listeners, so ones set in the Inspector stay. The
    /// lambdas read _Data when they fire, so SetData called after Start still counts.
    /// </summary>
    private void SetOnClickCallback()
    {
		Button btn = _Selectable as Button;
		if(btn)
		{
			btn.onClick.RemoveAllListeners();
			btn.onClick.AddListener(() => { OnClickItem(_Data); });
		}

		Toggle tog = _Selectable as Toggle;
		if(tog)
		{
			tog.onValueChanged.RemoveAllListeners();
			tog.onValueChanged.AddListener((isOn) => { OnToggleItem(isOn, _Data); });
		}
    }

	/// <summary>
	/// Selects regardless of isOn, so a toggle switching off also makes this item the selection.
	/// Needs _ParentCollection, which CreateItem or AddItem sets.
	/// </summary>
	public void OnToggleItem(bool isOn, object data)
	{
        _ParentCollection._CurrentSelect = this;
	}

	public void OnClickItem(object data)
	{
        _ParentCollection._CurrentSelect = this;
	}

	public void OnDrag(Vector2 delta)
	{
		_ParentCollection.Drag(delta);
	}

	public object GetData()
	{
		return _Data;
	}
}
