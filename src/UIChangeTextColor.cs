/*
 * Sets a LocalizedText's color from a Toggle: _textColornew when on and _textColorold when off.
 * Awake applies the starting state, and the listener, kept only while enabled, follows later
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Timers;

public class UIChangeTextColor : MonoBehaviour {

    public LocalizedText _LocaliaedText = null;
    public Toggle _Toggle;
    public Color _textColorold;
    public Color _textColornew;
    void Awake()
    {
        SetScriptColor(_Toggle.isOn);
    }
    void OnEnable()
    {
        _Toggle.onValueChanged.AddListener(OnToggle);
    }

    void OnDisable()
    {
        _Toggle.onValueChanged.RemoveListener(OnToggle);
    }

    public void OnToggle(bool ison)
    {
        if(ison)
        {
            _LocaliaedText.color = _textColornew;
        }
        else
        {
            _LocaliaedText.color = _textColorold;
        }
    }


    /// <summary>
    /// Applies the same rule as OnToggle and can be called directly, with no toggle event.
    /// </summary>
    public void SetScriptColor(bool ison)
    {
        if (ison)
        {
            _LocaliaedText.color = _textColornew;
        }
        else
        {
            _LocaliaedText.color = _textColorold;
        }
    }
}
