/*
 * An item of a LoopScrollView that places, fades and scales itself from the view's curves whenever
 * its offset changes, and raises itself in drawing order when sorted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LoopScrollViewItem : LoopControlItem {
  private LoopScrollView parent;
  [HideInInspector]
  public RectTransform rect;
  public Image _Img;
  Text _Text;
  private int _IndexInView;
  private Vector3 position;
  private Vector3 scale;
  [HideInInspector]
  public float sv;
  private Color color;
  [HideInInspector]
  public float x;
  /// <summary>
  /// Init must run before any AddDragV call, which uses rect and parent. The image colour is copied
  /// so that later changes alter only its alpha.
  /// </summary>
  public void Init(LoopScrollView _parent, int index){
    _IndexInView = index;
		rect = transform.GetComponent<RectTransform> ();
		_Img = transform.GetComponent<Image> ();
    _Text = transform.GetComponentInChildren<Text>();
		parent = _parent;
		if (_Img) {
	  		color = _Img.color;
		}
    
    //设置单击事件
    var btn = transform.GetComponent<Button>();
    if(btn) {
      btn.onClick.AddListener(OnClickBtn);
    }
  }

  public override void AddDragV(float value){
    base.AddDragV(value);
		position = parent.GetPosition(_DragV);
		rect.localPosition = position;
		color.a = parent.GetAlpha(_DragV);
		if (_Img) _Img.color = color;
    sv = parent.GetScale(_DragV);
    scale.x = sv;
    scale.y = sv;
    scale.z = 1;
    rect.localScale = scale;
  }

  public override void OnSort(int index){
    if(rect != null){
      // Later siblings are drawn on top, so the item nearest the centre, which is sorted last,
      // covers the others.
      rect.SetSiblingIndex(index);
    }
  }

  void OnClickBtn() {
    // A click counts only when the item sits within 0.05 of the centre. Any DOTweenAnimation is
    // restarted, and the wait lasts its loops times its duration.
    if(System.Math.Abs(_DragV) <= 0.05f) {
      float delay = 0.1f;
      DOTweenAnimation ani = GetComponent<DOTweenAnimation>();
      if(ani) {
          ani.DORestart(true);
          ani.DOPlay();
          delay = ani.loops * ani.duration;
      }
      StartCoroutine(DoClickEvent(delay));
    }
  }

  IEnumerator DoClickEvent(float delay) {
    yield return new WaitForSeconds(delay);
  }
}
