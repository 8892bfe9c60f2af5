using UnityEngine.Events;

/// <summary>
/// 吸收UnityEvent 方便外部物件直接抓取
/// </summary>
public class TimerUpdateEvent : UnityEvent
{
}
