/*
 * Arranges LoopControlItem objects on a looping strip of slots around a centre at zero. Refresh
 * spreads them one slot apart, and Drag and Move shift all offsets together. Sort orders the list
 * by distance from the centre, so the last entry is the item nearest it, and only the nearest
 * _MaxShowCount items are shown. AnimToEnd, called repeatedly, eases the strip onto a slot and
 * notifies the item that ends up in the centre.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopControlList<T> where T : LoopControlItem {
  public List<T> _DataList = new List<T>();
  private float _AnimSpeed = 1f;
  public float _LeftMin;
  public float _RightMax;
  public int _MaxShowCount = 1;
  private float _LastDrag;
  private T _LastCenterItem;
  public void Add(T item){
    _DataList.Add(item);
  }

  public int GetLength(){
    return _DataList.Count;
  }

  public T GetItem(int index){
    if (index  < 0 || index > _DataList.Count - 1) return null;
    return _DataList[index];
  }

  public int Next(int baseindex, int nextcount) {
    return (baseindex + nextcount) % _DataList.Count;
  }

  /// <summary>
  /// The C# remainder keeps the sign of a negative index, so the count is added back: Pre(0, 1)
  /// with four items gives -1 % 4 + 4 = 3.
  /// </summary>
  public int Pre(int baseindex, int precount){
    int index = baseindex - precount;
    if(index >= 0) return index % _DataList.Count;
    else return (index % _DataList.Count) + _DataList.Count;
  }

  public void Refresh(int index = 0){
    // Even counts get one more slot on the right: four items span -1 to 2, and five span -2 to 2.
    if(_DataList.Count % 2 == 0){
      _LeftMin = -(_DataList.Count / 2) + 1;  
    } else {
      _LeftMin = -(_DataList.Count / 2);
    }
    _RightMax = _DataList.Count / 2;
    

    for(var i = 0;i<_DataList.Count;++i){
      var item = GetItem(i);
      item._MinV = _LeftMin;
      item._MaxV = _RightMax;
      // Item i is moved i slots from its current offset and then wrapped; with four items, item 3
      // lands at -1.
      item.AddDragV(i);
    }
    Sort();
  }

  private void Move(float v){
    for (var i = 0; i < _DataList.Count; ++i) {
      var item = GetItem(i);
      item.AddDragV(v);
    }
    // The list is re-sorted only once the centre item has passed half a slot in the drag
    // direction.
    var last = _DataList[_DataList.Count - 1];
    if(_LastDrag > 0){
      if(last._DragV >= 0.5f){
        Sort();
      }
    } else if(_LastDrag < 0){
      if(last._DragV <= -0.5f) {
        Sort();
      }
    }
  }

  public void Drag(float v){
    if(v != 0){
      _LastDrag = v;
    }
    _LastCenterItem = _DataList[_DataList.Count - 1];
    Move(v);
  }

  public void Sort(){
    _DataList.Sort(SortCompare);
    for (var i = 0; i < _DataList.Count; ++i) {
        _DataList[i].OnSort(i);
    }
    for(var i = 0;i < _DataList.Count;++i){
      var item = _DataList[_DataList.Count - i - 1];
      if(i < _MaxShowCount){
        item.gameObject.SetActive(true);
      } else {
        item.gameObject.SetActive(false);
      }
    }
  }

  /// <summary>
  /// Returns 1 when item1 is nearer the centre, which places it later.
  /// </summary>
  int SortCompare(LoopControlItem item1, LoopControlItem item2){// 0 equal, 1 up, -1 down
    if(Mathf.Abs(item1._DragV) == Mathf.Abs(item2._DragV))
      return 0;
    if(Mathf.Abs(item1._DragV) < Mathf.Abs(item2._DragV))
      return 1;
    if(Mathf.Abs(item1._DragV) > Mathf.Abs(item2._DragV))
      return -1;
    return 0;
  }

  public float NormalizeV(float v){
    if(_DataList.Count % 2 == 0){
      // Maps an offset to the range 0 to 1 for the curves, with the centre at 0.5: four items give
      // (v + 2) / 4, and five give (v + 2.5) / 5.
      return (v + _RightMax)/_DataList.Count;
    } else {
      return (v + _RightMax + 0.5f)/_DataList.Count;
    }
  }

  public bool AnimToEnd(){
    if(_LastCenterItem == null)
      return true;
    // If the tracked item has not yet crossed the centre in the drag direction, it is eased back
    // to zero. Otherwise it is eased on to the next slot at plus or minus one. Each call closes a
    // tenth of the gap, for example moving from -0.3 to -0.27.
    if(_LastDrag > 0){
      if(_LastCenterItem._DragV < 0) {
        float dv = Mathf.Lerp(_LastCenterItem._DragV, 0, _AnimSpeed * 0.1f) - _LastCenterItem._DragV;
        Move(dv);
        if (Mathf.Abs(_LastCenterItem._DragV) < 0.01f) {
          _LastCenterItem = _DataList[_DataList.Count - 1];
          _LastCenterItem.OnCenterEnd();
          return true;
        }
      } else{
        float dv = Mathf.Lerp(_LastCenterItem._DragV, 1, _AnimSpeed * 0.1f) - _LastCenterItem._DragV;
        Move(dv);
        if (Mathf.Abs(_LastCenterItem._DragV - 1) < 0.01f) {
          _LastCenterItem = _DataList[_DataList.Count - 1];
          _LastCenterItem.OnCenterEnd();
          return true;
        }
      }
    } else if(_LastDrag < 0){
      if (_LastCenterItem._DragV > 0) {
        float dv = Mathf.Lerp(_LastCenterItem._DragV, 0, _AnimSpeed * 0.1f) - _LastCenterItem._DragV;
        Move(dv);
        if (Mathf.Abs(_LastCenterItem._DragV) < 0.01f) {
          _LastCenterItem = _DataList[_DataList.Count - 1];
          _LastCenterItem.OnCenterEnd();
          return true;
        }
      } else {
        float dv = Mathf.Lerp(_LastCenterItem._DragV, -1, _AnimSpeed * 0.1f) - _LastCenterItem._DragV;
        Move(dv);
        if (Mathf.Abs(_LastCenterItem._DragV - -1) < 0.01f) {
          _LastCenterItem = _DataList[_DataList.Count - 1];
          _LastCenterItem.OnCenterEnd();
          return true;
        }
      }
    }
    return false;
  }
}
