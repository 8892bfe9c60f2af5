/*
 * Swaps an image between two sprites as a toggle turns on and off. The state is kept in static
 * fields, so every instance starts from the last toggled state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable] public class ToggleStateEvent : UnityEvent<int> { }
[RequireComponent(typeof(Toggle))]
public class MultiStateToggleImage : MonoBehaviour {
  Toggle _Toggle;
  public List<Sprite> _StateSprites;
  public static int _CurrentState = 0;
  public Image currentImage;
  static bool _IsOn = false;
  private string value;

  void Awake() {
    _Toggle = GetComponent<Toggle>();
    currentImage.sprite = _StateSprites[_CurrentState];
    // This is set in Awake, before OnEnable adds the listener, so restoring isOn does not run
    // OnToggle.
    _Toggle.isOn = _IsOn;
  }

  void OnEnable() {
    _Toggle.onValueChanged.AddListener(OnToggle);
  }

  void OnDisable() {
    _Toggle.onValueChanged.RemoveListener(OnToggle);
  }

  public void OnToggle(bool ison) {


    if(ison) {
        currentImage.sprite = _StateSprites[1];
        _IsOn = true;
        _CurrentState = 1;
    }
    else {
        currentImage.sprite = _StateSprites[0];
        _IsOn = false;
        _CurrentState = 0;
    }
  }



}
