/*
 * Mirrors a Toggle's on state onto every GameObject in _TargetObjects, and hides the first target
 * when this component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Timers;
using System.Collections.Generic;

public class ToggleActiveObject : MonoBehaviour {

    public List<GameObject> _TargetObjects = null;
    private Toggle _Toggle;

    void Start()
    {
        _Toggle = gameObject.GetComponent<Toggle>();

        if (_Toggle)
        {
            _Toggle.onValueChanged.AddListener(OnToggle);
        }
    }
	/// <summary>
	/// The first OnEnable runs before Start has found the Toggle, so Start does the first
	/// registration; later enables re-add the listener that OnDisable removed.
	/// </summary>
	void OnEnable ()
    {
        if (_Toggle)
        {
            _Toggle.onValueChanged.AddListener(OnToggle);
        }
    }

    void OnDisable()
    {
        _TargetObjects[0].SetActive(false);
        if (_Toggle)
        {
            _Toggle.onValueChanged.RemoveListener(OnToggle);
        }
    }

    void OnToggle(bool isOn)
    {
        foreach (var item in _TargetObjects)
        {
            item.SetActive(isOn);
        }
    }

}
