/*
 * Lets the user drag the window by holding the pointer on this UI object. A press that does not
 * land on a Button-layer element sets isDrag, and while it is set, Update calls
 * WindowsToolMgr.Drag every frame; releasing the pointer or leaving the object clears it.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

public class WindowDragObject : MonoBehaviour,IPointerDownHandler,IEventSystemHandler,IPointerExitHandler,IPointerUpHandler
{  
     bool isDrag;
    void Update()
    {
        if(isDrag)
        MonoSingleton<WindowsToolMgr>.Instance.Drag();
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        isDrag = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDrag = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses over a Button-layer element are left to that button and do not start a drag.
        if (!IsPointerOverButtonElement())
        {
            isDrag = true;
        }
    }
    /// <summary>
    /// Raycasts every UI element under the current mouse position through EventSystem.current and
    /// returns true if any hit object is on the "Button" layer. If no layer has that name,
    /// NameToLayer gives -1, no hit matches, and the result is false.
    /// </summary>
    public static bool IsPointerOverButtonElement()
    {
        return IsPointerOverButtonElement(GetEventSystemRaycastResults());
    }

    public static bool IsPointerOverButtonElement(List<RaycastResult> eventSystemRaysastResults)
    {
        for (int index = 0; index < eventSystemRaysastResults.Count; index++)
        {
            if (eventSystemRaysastResults[index].gameObject.layer == LayerMask.NameToLayer("Button"))
                return true;
        }
        return false;
    }

    static List<RaycastResult> GetEventSystemRaycastResults()
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        List<RaycastResult> raysastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raysastResults);
        return raysastResults;
    }
}
