/// <summary>
/// Scene-wide coroutine host for objects that are not MonoBehaviours (decoders) or that may be
/// inactive: callers run StartCoroutine/StopCoroutine on its Instance.
/// </summary>
public class TimerManager : MonoSingleton<TimerManager>
{
}
