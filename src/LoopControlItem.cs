/*
 * Keeps an item's offset from the centre slot in _DragV, wrapping it so items cycle, and forwards
 * centre-reached notices to a callback.
 */
using UnityEngine;

public class LoopControlItem : MonoBehaviour {
  [HideInInspector]
  public float _MaxV = 2f;
  [HideInInspector]
  public float _MinV = -2f;
  public float _DragV = 0f;

  public delegate void OnCenterEndDelegate();
  public OnCenterEndDelegate _OnCenterEndCallback;
  public virtual void AddDragV(float v){
    _DragV += v;
    // Wrapping shifts the offset by one full loop: with a range of -2 to 2, an offset of 2.6
    // becomes -2 + 0.6 - 1 = -2.4.
    while(_DragV > _MaxV + 0.5f) {
      _DragV = _MinV + (_DragV - _MaxV) - 1;
    }
    while(_DragV < _MinV - 0.5f) {
      _DragV = _MaxV + (_DragV - _MinV) + 1;
    }
  }

  public virtual void OnSort(int index){
  }

  public virtual void OnCenterEnd() {
    if (_OnCenterEndCallback != null){
      _OnCenterEndCallback();
    }
  }
}
