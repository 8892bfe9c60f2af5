/*
 * Wait overlay. Each StartWait variant chooses what is visible (the image object, the current
 * layout's text object, or neither), then StartWaiting shows the view and starts one timeout
 * coroutine, replacing any earlier one. When the timeout elapses, the stored callback receives the
 * stored param and the overlay closes; StopWait closes it early without the callback. While shown,
 * clicks on the overlay are raycast again and forwarded only to GameObjects registered through
 * AddExecutableObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CoreFramework;

public class PIWaitingView : UIView, IPointerClickHandler
{
    public static PIWaitingView mInstance;

    System.Action<object> _CBTimeout;
    object _Param;
    /// <summary>
    /// Handle of the running timeout, stopped before a new one starts so only one timer is live; it
    /// is not cleared after stopping.
    /// </summary>
    Coroutine _TimeCounter;
    /// <summary>
    /// Matched by identity against raycast hits, so registering a parent does not cover clicks that
    /// land on its children.
    /// </summary>
    List<GameObject> _ExecutableGos = new List<GameObject>();
    public GameObject _UIObject;
    public List<GameObject> _UIObjectText;

    /// <summary>
    /// Only stored, reported by IsForceWait and cleared on close; nothing else in this class reads
    /// it.
    /// </summary>
    bool _ForceWait;
    [SerializeField]
    AppMain.SCREENTYPE mCurrentScreenType;
    float _LastTime;

    protected override void Awake()
    {
        mInstance = this;
        base.Awake();
        Hide();
        mCurrentScreenType = MonoSingleton<AppMain>.Instance.mCurrentScreenType;
    }

    public void StartWait(float timeout, Action<object> cb = null, object param = null, bool forceWait = false)
    {
        _UIObject.SetActive(true);
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            // Only the current layout's text object is switched off; the other two keep their
            // state.
            _UIObjectText[0].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _UIObjectText[1].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _UIObjectText[2].SetActive(false);
        }

        StartWaiting(timeout, cb, param, forceWait);
    }

    public void StartWaitWithoutImage(float timeout, Action<object> cb = null, object param = null, bool forceWait = false)
    {
        // Neither image nor text is shown, so IsWaitingView reports false for this wait unless
        // another layout's text object was left on.
        _UIObject.SetActive(false);
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            _UIObjectText[0].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            _UIObjectText[1].SetActive(false);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            _UIObjectText[2].SetActive(false);
        }

        StartWaiting(timeout, cb, param, forceWait);
    }

    public void StartWaitAddText(float timeout, string title, Action<object> cb = null, object param = null, bool forceWait = false)
    {
        if (mCurrentScreenType == AppMain.SCREENTYPE._1K)
        {
            // A null or empty title keeps whatever text the label last had.
            if (!string.IsNullOrEmpty(title))
            {
                _UIObjectText[0].GetComponentInChildren<LocalizedText>().SetLocalizationName(title);
            }
            _UIObjectText[0].SetActive(true);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._2K)
        {
            if (!string.IsNullOrEmpty(title))
            {
                _UIObjectText[1].GetComponentInChildren<LocalizedText>().SetLocalizationName(title);
            }
            _UIObjectText[1].SetActive(true);
        }
        else if (mCurrentScreenType == AppMain.SCREENTYPE._4K)
        {
            if (!string.IsNullOrEmpty(title))
            {
                _UIObjectText[2].GetComponentInChildren<LocalizedText>().SetLocalizationName(title);
            }
            _UIObjectText[2].SetActive(true);
        }

        _UIObject.SetActive(false);
        
        StartWaiting(timeout, cb, param, forceWait);
    }

    void StartWaiting(float timeout, Action<object> cb, object param, bool forceWait)
    {
        Show();

        // A new wait replaces the callback and param of one still pending, and the old callback is
        // never called.
        _CBTimeout = cb;
        _Param = param;
        _ForceWait = forceWait;
        if (_TimeCounter != null)
            StopCoroutine(_TimeCounter);
        _TimeCounter = StartCoroutine(TimeCounter(timeout));
    }

    void CloseWaiting()
    {
        Hide();
        _ForceWait = false;

        if (_TimeCounter != null)
        {
            StopCoroutine(_TimeCounter);
        }
    }

    IEnumerator TimeCounter(float timeout)
    {
        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the timeout never elapses.
        yield return new WaitForSeconds(timeout);
        // The callback runs before CloseWaiting; for example, StartWait(5, cb, 7) calls cb(7)
        // after five seconds and then hides the view.
        if (_CBTimeout != null)
            _CBTimeout(_Param);
        CloseWaiting();
    }

    public void StopWait()
    {
        CloseWaiting();
    }

    public bool IsWaitingView()
    {
        // Requires at least three entries in _UIObjectText.
        if (_UIObject.activeInHierarchy || _UIObjectText[0].activeInHierarchy || _UIObjectText[1].activeInHierarchy || _UIObjectText[2].activeInHierarchy)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool IsForceWait()
    {
        return _ForceWait;
    }

    public void AddExecutableObject(GameObject go)
    {
        // Duplicates are ignored, so one RemoveExecutableObject undoes any number of adds.
        if (!_ExecutableGos.Contains(go))
            _ExecutableGos.Add(go);
    }

    public void RemoveExecutableObject(GameObject go)
    {
        if (_ExecutableGos.Contains(go))
            _ExecutableGos.Remove(go);
    }

    //PointEvents---------------------------
    public void OnPointerClick(PointerEventData eventData)
    {
        PassEvent(eventData, ExecuteEvents.pointerClickHandler);
    }

    public void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
    where T : IEventSystemHandler
    {
        // With nothing registered, the raycast is skipped and the click reaches nothing below.
        if (_ExecutableGos.Count == 0)
        {
            return;
        }

        List<RaycastResult> results = new List<RaycastResult>();
        // Repeats the hit test at the click position across all raycasters, collecting everything
        // under the pointer, the overlay included.
        EventSystem.current.RaycastAll(data, results);

        for (int i = 0; i < results.Count; i++)
        {
            // Every registered hit gets the event, so two registered objects stacked under the
            // pointer both handle the same click.
            if (_ExecutableGos.Contains(results[i].gameObject))
            {
                ExecuteEvents.Execute<T>(results[i].gameObject, data, function);
            }
        }

        OnCheckUpDbClick(data, function, results);
    }

    void OnCheckUpDbClick<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function, List<RaycastResult> results)
    where T : IEventSystemHandler
    {
    }
}
