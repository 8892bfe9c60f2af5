/*
 * Manages a list of UIItemBase entries cloned from a template, tracks the selected entry, and
 * keeps an optional page footer in step with the centered entry. CreateItem and AddItem link each
 * entry back to this collection, which lets entries report clicks into _CurrentSelect. When Awake
 * finds a UICenterOnChild, its onCenter runs OnCenterChange, which refreshes the footer and then
 * calls any callback set with SetOnCenterCallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CoreFramework;
using DG.Tweening;

[RequireComponent(typeof(ContentSizeFitter))]
public class UIItemCollection : UIView
{
    public enum EORIENTATION
    {
        EOT_VERTICAL,
        EOT_HORIZENTAL
    }

    /// <summary>
    /// Holds the callback and the centered object that this collection reads when the center
    /// changes.
    /// </summary>
    public class UICenterOnChild : MonoBehaviour
    {
        public delegate void OnCenterCallback(GameObject go);

        public OnCenterCallback onCenter;
        public GameObject centeredObject;
    }

    public EORIENTATION _Orientation;

    [HideInInspector]
    public List<UIItemBase>                         _Items;

    public UIItemBase                               _ItemsTemplate;

    [HideInInspector]
    public UIItemBase _CurrentSelect;
    
    public UIItemCollectionPageFoot                 _PageFoot;

    protected     UICenterOnChild                   _Center = null;
    UICenterOnChild.OnCenterCallback _CenterChangeCallback;
    
    [HideInInspector]
    public GridLayoutGroup                          _Grid;
   

    protected override void Awake()
    {
        base.Awake();

        // The template is hidden so that only its active clones appear in the list.
        if (_ItemsTemplate != null)
            _ItemsTemplate.gameObject.SetActive(false);

        _Center = GetFirstComponentInChildren<UICenterOnChild>();

        if (_Center != null)
        {
            _Center.onCenter = new UICenterOnChild.OnCenterCallback(OnCenterChange);
        }
        if(_PageFoot == null)
            _PageFoot = GetFirstComponentInChildren<UIItemCollectionPageFoot>();
    }


    protected override void Start()
    {        
        base.Start();        
    }

    public void ResetSize()
    {
         int count = _Items.Count;
    }

    public void SetOnCenterCallback(UICenterOnChild.OnCenterCallback cb)
    {
        _CenterChangeCallback = cb;
    }

    public void InitFootPage()
    {
        if (_PageFoot != null)
        {
            _PageFoot.Init(_Items.Count);
            SetFootPage();
        }
    }

    /// <summary>
    /// Without a centered object the footer shows the first page. A centered object also becomes
    /// _CurrentSelect, and one outside _Items gives index -1, which the footer shows as page 0.
    /// </summary>
    private void SetFootPage()
    {
        if (_PageFoot != null)
        {
            if (_Center == null)
            {
                int current = 0;
                int total = _Items.Count;
                _PageFoot.SetPage(current);
            }
            else
            {
                if(_Center.centeredObject)
                {
                    var item = _Center.centeredObject.GetComponent<UIItemBase>();
                    _CurrentSelect = item;
                    if(item)
                    {
                        int current = _Items.IndexOf(item);
                        int total = _Items.Count;
                        _PageFoot.SetPage(current);
                    }
                }
                else
                {
                    int current = 0;
                    int total = _Items.Count;
                    _PageFoot.SetPage(current);
                }
            }

        }
    }

    private void OnCenterChange(GameObject centerObj)
    {
        SetFootPage();

        if(_CenterChangeCallback != null)
            _CenterChangeCallback(centerObj);
    }
    
    public  UICenterOnChild GetCenter()
    {
        return _Center;
    }

    public GameObject GetCenterObject()
    {
        if( _Center != null)
            return _Center.centeredObject;
        return null;
    }
    
    public int GetCount()
    {
        return _Items.Count;
    }

    public void SetItems(List<UIItemBase> items)
    {
        // Keeps the caller's list object itself, so later changes made through this collection
        // appear in it too.
        _Items = items;
    }

    public void ClearItems()
    {
        // DestroyImmediate removes the objects at once rather than at the end of the frame, before
        // the list is cleared.
        foreach (var item in _Items)
        {
            DestroyImmediate(item.gameObject);
        }
        _Items.Clear();
    }

    public  UIItemBase GetItem(int index)
    {
        if(index >= 0 && index < _Items.Count)
            return _Items[index];
        else
            return null;
    }
    
    /// <summary>
    /// The template must carry a component of type T. The clone is activated because Awake hid the
    /// template.
    /// </summary>
    public virtual T CreateItem<T>() where T : UIItemBase
    {
        GameObject go = GameObject.Instantiate(_ItemsTemplate.gameObject);
        go.SetActive(true);
        SetTransformZero(go, this.gameObject);
        T item = go.GetComponent<T>();
        item._ParentCollection = this;
        _Items.Add(item);
        return item;
    }

    /// <summary>
    /// Returns the whole shared _Items list, including earlier items, not only the new ones.
    /// </summary>
    public virtual List<UIItemBase> CreateItems<T>(int count) where T : UIItemBase
    {
        for (int i = 0; i < count; i++)
        {
            CreateItem<T>();
        }
        return _Items;
    }

    public virtual void AddItem(UIItemBase item)
    {
        item._ParentCollection = this;
        _Items.Add(item);
    }

    /// <summary>
    /// Without an explicit selection the first item counts as selected; the result is null only
    /// when the list is empty.
    /// </summary>
    public UIItemBase GetSelectItem()
    {
        if(_CurrentSelect != null)
        {
            return _CurrentSelect;
        }
        else if(_Items.Count > 0)
        {
            return _Items[0];
        }
        return null;
    }

    public object GetSeletData()
    {
        var item = GetSelectItem();
        if(item)
            return item.GetData();
        return null;
    }

    public void Drag(Vector2 delta)
    {
        // SendMessage calls OnDrag on every component of this GameObject that has one, and does
        // nothing when none does.
        SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }
}
