/*
 * Feeds pointer drags and next/previous requests into a LoopControlList of its child
 * LoopScrollViewItem objects. It maps each item's slot offset to a position, a scale and an alpha
 * through three animation curves. A drag moves the items directly; ending the drag sets _anim, and
 * Update then calls AnimToEnd each frame until the strip settles on a slot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class LoopScrollView : MonoBehaviour, 
    IBeginDragHandler,
    IDragHandler,
    IEndDragHandler,
    IPointerClickHandler {
  public enum EScrollDirection
  {
      ESD_HORIZENTAL = 0,
      ESD_VERTICAL
  }
  public RectTransform Rect;
  public EScrollDirection _dir = EScrollDirection.ESD_HORIZENTAL;
  [NonSerialized]
  public float MoveSpeed = 50f;
  public float Width = 500f;
  public float MaxScale = 1f;
  [HideInInspector]
  public LoopControlList<LoopScrollViewItem> Items;
  public AnimationCurve PositionCurve;
  public AnimationCurve ScaleCurve;
  public AnimationCurve AlphaCurve;
  [HideInInspector]
  public bool _anim = false;
  public bool _Loop;
  void Start () {
    Refresh();
  }

  public int _MaxShowCount = 1;
  public void Refresh(){
    // Items is assigned before the list is refreshed because each item's AddDragV reads positions
    // back through NormalizeV on this list. The index passed to Init counts every child, including
    // children without an item.
    Items = new LoopControlList<LoopScrollViewItem>();
 	  Items._MaxShowCount = _MaxShowCount;
    for (int i = 0; i < Rect.childCount; ++i) {
      var item = Rect.GetChild(i).GetComponent<LoopScrollViewItem>();
      if (item != null) {
        Items.Add(item);
        item.Init(this, i);
      }
    }
    Items.Refresh();
  }

  public void OnBeginDrag(PointerEventData eventData){
    ATrace.Log ("OnBeginDrag");
    _anim = false;
  }

  public void OnDrag(PointerEventData eventData) {
    var drag = 0f;
    if (_dir == EScrollDirection.ESD_HORIZENTAL) {
      // Pointer pixels become slot units: a delta of 10 with speed 50, width 500 and a frame of
      // 0.016 seconds moves the strip 0.016 slots.
      drag = eventData.delta.x * MoveSpeed / this.Width * Time.deltaTime;
    } else if (_dir == EScrollDirection.ESD_VERTICAL) {
      drag = eventData.delta.y * MoveSpeed / this.Width * Time.deltaTime;
      
    }
    Items.Drag(drag);
  }

  public void DragNext() {
      // This small step sets the drag direction, after which AnimToEnd carries the centre item on
      // to the next slot.
      Items.Drag(0.1f);
      _anim = true;
  }

  public void DragPre() {
      Items.Drag(-0.1f);
      _anim = true;
  }

  public void OnEndDrag(PointerEventData eventData){
    _anim = true;
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    
  }

  public float GetAlpha(float v){
    return AlphaCurve.Evaluate(Items.NormalizeV(v));
  }

  public Vector3 GetPosition(float v){
    var pos = PositionCurve.Evaluate(Items.NormalizeV(v)) * this.Width;
    Vector3 res = Vector3.zero;
    if (_dir == EScrollDirection.ESD_HORIZENTAL) {
      res.x = pos;
    } else if (_dir == EScrollDirection.ESD_VERTICAL) {
      res.y = pos;
    }
    return res;
  }

  public float GetScale(float v){
    return ScaleCurve.Evaluate(Items.NormalizeV(v)) * MaxScale;
  }

  void Update() {
    if(_anim && Items != null){
      if(Items.AnimToEnd()){
        _anim = false;
        return;
      }
    }
  }

}
