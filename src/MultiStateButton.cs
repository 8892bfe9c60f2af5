/*
 * Cycles a button through a number of states, each shown by a sprite taken from _StateImages and
 * by activating one object of _StateObject. A click only advances _CurrentState and raises
 * _OnClick with the new index; the display changes through SetState, SetSwitchState or setSprite.
 * The state held at start is applied 0.2 seconds after Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[RequireComponent(typeof(Image))]
public class MultiStateButton : MonoBehaviour
{
    Button _Button;
    Image _Image;
    public List<Image> _StateImages;
    public List<GameObject> _StateObject;

    public                  event Action<int>  _OnClick;

    /// <summary>
    /// This is true between OnEnable and OnDisable, and SetSwitchState does nothing while it is
    /// false.
    /// </summary>
    protected bool isActivate;
    public int _CurrentState = 0;
    public int _DefaultState = 0;
    [HideInInspector]
    public int _StateCount;
    float _LastClickTime;

    void Awake()
    {
        _Button = GetComponent<Button>();
        _Image = GetComponent<Image>();
        _Button.onClick.AddListener(OnClick);
    }

    void Start()
    {
        StartCoroutine(DelayInit());
    }

    private void OnDestroy()
    {
        _Button.onClick.RemoveListener(OnClick);
    }

    void OnEnable()
    {
        isActivate = true;
    }

    private IEnumerator DelayInit()
    {
        yield return new WaitForSeconds(0.2f);
        SetState(_CurrentState);
    }



    void OnDisable()
    {
        isActivate = false;
    }

    public void OnClick()
    {
        var time = Time.realtimeSinceStartup;
        // A click within 0.3 seconds of the last accepted click is dropped, and only accepted
        // clicks reset the timer.
        if (time - _LastClickTime < 0.3f)
            return;

        _CurrentState++;
        // The state count is the length of the longer list: with three images and two objects,
        // state 2 advances to 3 and wraps to 0.
        _StateCount = Mathf.Max(_StateImages.Count, _StateObject.Count);
        if (_CurrentState >= _StateCount)
            _CurrentState = 0;

        if (_OnClick != null)
        {
            _OnClick(_CurrentState);
        }
        _LastClickTime = time;
    }

    public void SetState(int nstate)
    {
        // An index past the end of a list leaves that part of the display unchanged, yet
        // _CurrentState still takes the given value.
        if (_StateImages.Count > nstate && _Image)
            _Image.sprite = _StateImages[nstate].sprite;

        if (_StateObject.Count > nstate)
        {
            var activeItem = _StateObject[nstate];

            foreach (var item in _StateObject)
            {
                if (activeItem == item)
                {
                    activeItem.SetActive(true);
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }
        _CurrentState = nstate;
    }
    public int GetCurrentState() {
        return _CurrentState;
    }
    public void SetSwitchState(int nstate)
    {
        if (!isActivate)
            return;

        if (_StateImages.Count > nstate && _Image)
            _Image.sprite = _StateImages[nstate].sprite;

        if (_StateObject.Count > nstate)
        {
            var activeItem = _StateObject[nstate];

            foreach (var item in _StateObject)
            {
                if (activeItem == item)
                {
                    activeItem.SetActive(true);
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }

        _CurrentState = nstate;
    }

    public void setSprite() {

        // The current state's sprite is shown before the index advances, so afterwards
        // _CurrentState is one ahead of what is displayed.
        if(_Image) {
            _Image.sprite = _StateImages.GetLoop(_CurrentState).sprite;            
        }
        _CurrentState++;
        _StateCount = Mathf.Max(_StateImages.Count, _StateObject.Count);
        if(_CurrentState >= _StateCount)
            _CurrentState = 0;
    }

    public void setInteractable(bool interactable) {
        if(interactable)
            this._Button.interactable = true;
        else
            this._Button.interactable = false;
    }

    public void setActive(bool active) {
        // The Button sits on this same object, so hiding it also disables this component.
        this._Button.gameObject.SetActive(active);
    }

}
