// Stand-in for FingerGestures: the tap, drag and pinch recognizers and the hover detector, driven by the host's mouse.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }
public enum FingerHoverPhase { None, Enter, Exit }

public abstract class Gesture
{
    public Vector2 StartPosition, Position;
}

public class TapGesture : Gesture
{
    public int Taps;
}

public abstract class ContinuousGesture : Gesture
{
    public ContinuousGesturePhase Phase;
}

public class DragGesture : ContinuousGesture
{
    // Pixels moved since the previous event of this drag; LastDelta is the same motion.
    public Vector2 DeltaMove, LastDelta;
}

public class PinchGesture : ContinuousGesture
{
    // Change of the finger gap since the previous event, in pixels (> 0: fingers apart, zoom in).
    public float Delta;
}

public class FingerHoverEvent
{
    public FingerHoverPhase Phase;
    public GameObject Selection;
    public Vector2 Position;
}

// A recognizer sends EventMessageName with its gesture to its own GameObject (Unity message, no receiver needed).
public abstract class GestureRecognizer : MonoBehaviour
{
    public string EventMessageName;
    protected void Raise(Gesture gesture) { SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver); }
    protected static Vector2 Pointer { get { return Input.mousePosition; } }
}

// Press and release of the left button without moving more than MoveTolerance; RequiredTaps such taps,
// each within MaxDelayBetweenTaps seconds of the previous, make one gesture (2: a double tap, e.g. "OnDoubleTap").
public class TapRecognizer : GestureRecognizer
{
    public int RequiredTaps = 1;
    public float MaxDelayBetweenTaps = 0.5f, MoveTolerance = 5f, MaxDuration = 0f;
    int m_Taps;
    bool m_Pressed, m_Moved;
    float m_PressTime, m_LastTapTime;
    Vector2 m_Press, m_First;

    TapRecognizer() { EventMessageName = "OnTap"; }

    void OnDisable() { m_Pressed = false; m_Taps = 0; }

    void Update()
    {
        Vector2 pos = Pointer;
        float now = Time.realtimeSinceStartup;
        if (Input.GetMouseButtonDown(0))
        {
            if (m_Taps > 0 && (now - m_LastTapTime > MaxDelayBetweenTaps || (pos - m_First).magnitude > MoveTolerance)) m_Taps = 0;
            m_Pressed = true; m_Moved = false; m_Press = pos; m_PressTime = now;
        }
        if (!m_Pressed) return;
        if ((pos - m_Press).magnitude > MoveTolerance) m_Moved = true;
        if (Input.GetMouseButton(0)) return;
        m_Pressed = false;
        if (m_Moved || (MaxDuration > 0f && now - m_PressTime > MaxDuration)) { m_Taps = 0; return; }
        if (m_Taps == 0) m_First = m_Press;
        m_Taps++;
        m_LastTapTime = now;
        if (m_Taps < Math.Max(1, RequiredTaps)) return;
        var g = new TapGesture { Taps = m_Taps, StartPosition = m_First, Position = pos };
        m_Taps = 0;
        Raise(g);
    }
}

// Left button held and moved beyond MoveTolerance: Started (DeltaMove zero, while the button is still down), then
// in the same frame Updated with the motion since the press; Updated on every later frame the pointer moved;
// Ended (DeltaMove zero) on the release frame, after an Updated for any motion in that frame.
public class DragRecognizer : GestureRecognizer
{
    public float MoveTolerance = 5f;
    bool m_Pressed;
    Vector2 m_Press, m_Last;
    DragGesture m_Gesture;

    DragRecognizer() { EventMessageName = "OnDrag"; }

    void OnDisable() { m_Pressed = false; m_Gesture = null; }

    void Update()
    {
        Vector2 pos = Pointer;
        if (Input.GetMouseButtonDown(0)) { m_Pressed = true; m_Press = m_Last = pos; m_Gesture = null; }
        if (!m_Pressed) return;
        if (m_Gesture == null && Input.GetMouseButton(0) && (pos - m_Press).magnitude > MoveTolerance)
        {
            m_Gesture = new DragGesture { StartPosition = m_Press };
            Send(ContinuousGesturePhase.Started, pos, Vector2.zero);
        }
        if (m_Gesture != null && pos != m_Last) { Send(ContinuousGesturePhase.Updated, pos, pos - m_Last); m_Last = pos; }
        if (Input.GetMouseButton(0)) return;
        m_Pressed = false;
        if (m_Gesture != null) Send(ContinuousGesturePhase.Ended, pos, Vector2.zero);
        m_Gesture = null;
    }

    void Send(ContinuousGesturePhase phase, Vector2 pos, Vector2 delta)
    {
        DragGesture g = m_Gesture;
        g.Phase = phase; g.Position = pos; g.DeltaMove = g.LastDelta = delta;
        Raise(g);
    }
}

// The mouse wheel stands in for two fingers: a wheel step of 1 changes the gap by WheelPinchScale pixels.
// Started (with the first step's Delta), Updated per frame with wheel motion, Ended (Delta 0) once the wheel has
// rested for EndDelay seconds.
public class PinchRecognizer : GestureRecognizer
{
    public float WheelPinchScale = 5f, EndDelay = 0.25f;
    PinchGesture m_Gesture;
    float m_LastWheel;

    PinchRecognizer() { EventMessageName = "OnPinch"; }

    void OnDisable() { m_Gesture = null; }

    void Update()
    {
        float wheel = Input.mouseScrollDelta.y, now = Time.realtimeSinceStartup;
        Vector2 pos = Pointer;
        if (wheel != 0f)
        {
            bool start = m_Gesture == null;
            if (start) m_Gesture = new PinchGesture { StartPosition = pos };
            m_LastWheel = now;
            Send(start ? ContinuousGesturePhase.Started : ContinuousGesturePhase.Updated, pos, wheel * WheelPinchScale);
        }
        else if (m_Gesture != null && now - m_LastWheel >= EndDelay)
        {
            Send(ContinuousGesturePhase.Ended, pos, 0f);
            m_Gesture = null;
        }
    }

    void Send(ContinuousGesturePhase phase, Vector2 pos, float delta)
    {
        m_Gesture.Phase = phase; m_Gesture.Position = pos; m_Gesture.Delta = delta;
        Raise(m_Gesture);
    }
}

// A detector of per-finger events; Raycast picks the object under a screen position (default: the topmost UI
// raycast target of the event system; set it to reach other objects).
public abstract class FingerEventDetector : MonoBehaviour
{
    public static Func<Vector2, GameObject> Raycast = DefaultRaycast;

    static GameObject DefaultRaycast(Vector2 position)
    {
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = position }, results);
        return results.Count > 0 ? results[0].gameObject : null;
    }
}

// Sends "OnFingerHover" with Exit to the object the pointer left and Enter to the one it reached.
public class FingerHoverDetector : FingerEventDetector
{
    public string MessageName = "OnFingerHover";
    GameObject m_Current;

    void OnDisable()
    {
        if (m_Current != null) Send(m_Current, FingerHoverPhase.Exit, Input.mousePosition);
        m_Current = null;
    }

    void Update()
    {
        Vector2 pos = Input.mousePosition;
        GameObject over = Raycast != null ? Raycast(pos) : null;
        if (over == m_Current) return;
        GameObject old = m_Current;
        m_Current = over;
        if (old != null) Send(old, FingerHoverPhase.Exit, pos);
        if (over != null) Send(over, FingerHoverPhase.Enter, pos);
    }

    void Send(GameObject target, FingerHoverPhase phase, Vector2 pos)
    {
        target.SendMessage(MessageName, new FingerHoverEvent { Phase = phase, Selection = target, Position = pos }, SendMessageOptions.DontRequireReceiver);
    }
}
