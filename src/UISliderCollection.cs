/*
 * Slider that moves freely while pressed and returns to whole numbers on release, then raises
 * SliderEndEvent with the value. _IsPointer marks a press in progress and is cleared on disable,
 * since a disabled slider may receive no pointer-up.
 */
using CoreFramework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UISliderCollection : Slider
{
    public SliderEvent SliderEndEvent = new SliderEvent();
    public bool _IsPointer;

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _IsPointer = false;
    }

	public override void OnPointerUp(PointerEventData eventData)
	{
		wholeNumbers = true;
        _IsPointer = false;
        if (SliderEndEvent != null)
        {
            SliderEndEvent.Invoke(value);
        }
        base.OnPointerUp(eventData);
    }
	public override void OnPointerDown(PointerEventData eventData)
    {
        wholeNumbers = false;
        _IsPointer = true;
        base.OnPointerDown(eventData);
    }
}
