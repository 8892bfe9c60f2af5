/*
 * Extends Slider to show a tip object with a mm:ss time while the slider is pressed or hovered.
 * Dragging turns value times _EndTime into _CurTime and writes its text to both labels. Press and
 * release also report true or false through OnControl, and _IsPressed decides whether hover events
 * may show or hide the tip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Timers;
using UnityEngine.EventSystems;

public class TipSlider : Slider
{
    public Text _ValueFrom = null;
    public Text _TipValue = null;
    public GameObject _Tip = null;
    public int _EndTime;
    public int _CurTime;
    private bool _IsPressed = false;

    public System.Action<bool> OnControl;

    /// <summary>
    /// Hiding before base.OnEnable starts every enable unpressed, with the tip closed.
    /// </summary>
    protected override void OnEnable()
    {
        HideSlider();
        base.OnEnable();
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        ShowSlider();
        ActionExtension.Excute(OnControl, true);
        base.OnPointerDown(eventData);
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        HideSlider();
        ActionExtension.Excute(OnControl, false);
        base.OnPointerUp(eventData);
    }

    /// <summary>
    /// While pressed, hover changes are ignored, so leaving the slider mid-drag keeps the tip up.
    /// </summary>
    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!_IsPressed)
        {
            _Tip.SetActive(true);
        }
        base.OnPointerEnter(eventData);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!_IsPressed)
        {
            _Tip.SetActive(false);
        }
        base.OnPointerExit(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        OnTimeCompute();
    }


	public override void OnInitializePotentialDrag (PointerEventData eventData)
	{
        OnTimeCompute();
        base.OnInitializePotentialDrag (eventData);
	}

    public bool GetFocusStatus()
    {
        return _IsPressed;
    }

    void HideSlider()
    {
        _IsPressed = false;
        _Tip.SetActive(false);
    }

    void ShowSlider()
    {
        _IsPressed = true;
        _Tip.SetActive(true);
    }

    void OnTimeCompute()
    {
        // Truncates to whole milliseconds; e.g. value 0.5 and _EndTime 185000 give 92500.
        _CurTime = (int)(value * _EndTime);
        _TipValue.text = _ValueFrom.text = StringForTimeMin(_CurTime);    
    }

    /// <summary>
    /// While hovered but not pressed, the tip mirrors _ValueFrom, so it shows the last written
    /// time.
    /// </summary>
    protected override void Update()
    {
        if(_Tip.activeSelf && !_IsPressed)
        {
            _TipValue.text = _ValueFrom.text;
        }
        base.Update();
    }


	private string StringForTimeMin(int timeMs)
	{
        // Keeps whole seconds only: 92500 ms gives 92 s, shown as "01:32". Minutes are not wrapped
        // at 60.
        int totalSeconds = (timeMs / 1000);
        int seconds = totalSeconds % 60;
        int minutes = totalSeconds / 60;
        return string.Format("{0:D2}:{1:D2}", minutes, seconds);
	}
}
