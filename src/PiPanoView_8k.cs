/*
 * Holds the panorama display modes and routes touch gestures and view commands to whichever one is
 * active. At Awake every PanoModeBase child is deactivated and registered under the enum value
 * parsed from its GameObject name, and Start then shows the asteroid mode. EnablePanoMode
 * activates one entry, records it in _CurrentMode and chooses which of the sphere, gyro sphere and
 * plane controllers run. Drags are checked against UI hits and multi-touch before they reach the
 * mode. Flip, rotation, patrol and reset calls fan out over the registered modes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TapRecognizer))]
[RequireComponent(typeof(DragRecognizer))]
[RequireComponent(typeof(PinchRecognizer))]
[RequireComponent(typeof(PISimpleFingerRecognizer))]
public class PiPanoView_8k : MonoSingleton<PiPanoView_8k>
{
    /// <summary>
    /// Values correspond to child GameObject names; Awake parses them ignoring case, so a child
    /// called epm_rawplane is registered as EPM_RAWPLANE.
    /// </summary>
    public enum EPANOMESHMODE
    {
        EPM_NONE = -1,
        EPM_SPHEREIN,
        EPM_SPHEREOUT,
        EPM_SPHEREASTEROID,
        EPM_VR,
        EPM_RAWPLANE
    }

    public EPANOMESHMODE[] _ModeList;

    public SphereController _SphereController;

    public GyroSphere _GyroSphereController;

    public ScrollPlaneMeshController _PlaneController;

    private Sprite[] _StateSprites;

    private bool _isSlider;

    [HideInInspector]
    public EPANOMESHMODE _CurrentMode;

    public Dictionary<EPANOMESHMODE, PanoModeBase> _ModeDic = new Dictionary<EPANOMESHMODE, PanoModeBase>();

    private bool _IsPointUI;

    public override void Awake()
    {
        foreach (PanoModeBase panoModeBase in base.GetComponentsInChildren<PanoModeBase>(includeInactive: true))
        {
            panoModeBase.gameObject.SetActive(value: false);
            // Enum.Parse throws for a name that matches no member, and Add throws for a second
            // child with the same mode, so each mode child needs a unique enum name.
            EPANOMESHMODE key = (EPANOMESHMODE)System.Enum.Parse(typeof(EPANOMESHMODE), panoModeBase.gameObject.name, ignoreCase: true);
            _ModeDic.Add(key, panoModeBase);
        }
    }

    private void Start()
    {
        EnablePanoMode(EPANOMESHMODE.EPM_SPHEREASTEROID);
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    public void EnablePanoMode(EPANOMESHMODE emode)
    {
        // Other modes are deactivated in a first pass and the target is activated in a second, so
        // each outgoing mode's OnDisable runs before the incoming mode's OnEnable.
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Key != emode)
            {
                item.Value.gameObject.SetActive(value: false);
            }
        }
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Key == emode)
            {
                // If emode has no entry this never runs: every mode ends up inactive and
                // _CurrentMode keeps its previous value.
                _CurrentMode = emode;
                item.Value.gameObject.SetActive(value: true);
            }
        }
        // EPM_VR and EPM_NONE have no case, so the controllers' enabled states stay as they were.
        switch (emode)
        {
            case EPANOMESHMODE.EPM_SPHEREIN:
                _SphereController.enabled = false;
                _GyroSphereController.enabled = true;
                _PlaneController.enabled = false;
                // The inside view recentres the sphere while the gyro sphere takes over.
                _SphereController.gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
                break;
            case EPANOMESHMODE.EPM_SPHEREOUT:
                _SphereController.enabled = true;
                _GyroSphereController.enabled = false;
                _PlaneController.enabled = false;
                break;
            case EPANOMESHMODE.EPM_SPHEREASTEROID:
                _SphereController.enabled = false;
                _GyroSphereController.enabled = false;
                _PlaneController.enabled = false;
                _SphereController.enabled = true;
                break;
            case EPANOMESHMODE.EPM_RAWPLANE:
                _SphereController.enabled = false;
                _GyroSphereController.enabled = false;
                _PlaneController.enabled = true;
                // Clears any sphere rotation left from a sphere mode before the plane is shown.
                _SphereController.gameObject.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
                break;
        }
    }

    public PanoModeBase GetCurrentMode()
    {
        if (_ModeDic.ContainsKey(_CurrentMode))
        {
            return _ModeDic[_CurrentMode];
        }
        return null;
    }

    public void Show()
    {
        base.gameObject.SetActive(value: true);
    }

    public void Hide()
    {
        base.gameObject.SetActive(value: false);
    }

    public void OnDrag(DragGesture gesture)
    {
        // The UI test made at the drag's start is reused for the whole gesture, so a drag that
        // began on a slider stays withheld even after the finger leaves it.
        if (IsInitPointUIObject(gesture))
        {
            _isSlider = false;
        }
        else if (IsPointerOverUIObject() || IsMultiPointTouched())
        {
            _isSlider = false;
        }
        else
        {
            _isSlider = true;
        }
        if (_ModeDic.ContainsKey(_CurrentMode))
        {
            // A null gesture tells the mode to ignore this step, so every phase is still forwarded
            // but only unblocked drags carry data.
            _ModeDic[_CurrentMode].OnDrag(_isSlider ? gesture : null);
        }
    }

    public void OnPinch(PinchGesture gesture)
    {
        // Any exception from the UI or waiting-view test is logged and the pinch still goes to the
        // mode; only a test that succeeds and finds UI or a waiting view stops it.
        try
        {
            if (IsPointerOverUIObject() || PIWaitingView.mInstance.IsWaitingView())
            {
                return;
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
        if (_ModeDic.ContainsKey(_CurrentMode))
        {
            _ModeDic[_CurrentMode].OnPinch(gesture);
        }
    }

    public void OnTap(TapGesture gesture)
    {
        if (!IsPointerOverUIObject() && _ModeDic.ContainsKey(_CurrentMode))
        {
            _ModeDic[_CurrentMode].OnTap(gesture);
        }
    }

    public void OnDoubleTap(TapGesture gesture)
    {
        IsPointerOverUIObject();
    }

    public void OnSimpleFingerDown(object v)
    {
        if (_ModeDic.ContainsKey(_CurrentMode))
        {
            _ModeDic[_CurrentMode].OnSimpleFingerDown(v);
        }
    }

    public void OnSimpleFingerUp(object v)
    {
        if (_ModeDic.ContainsKey(_CurrentMode))
        {
            _ModeDic[_CurrentMode].OnSimpleFingerUp(v);
        }
    }

    private bool IsInitPointUIObject(DragGesture gesture)
    {
        // The result is computed only in the Started phase and cached in _IsPointUI; later phases
        // return the cached value.
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            _IsPointUI = false;
            // The raycast runs only when a mouse button is held or the first touch just began;
            // otherwise the drag start counts as not on UI.
            if (Input.GetMouseButton(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, results);
                return _IsPointUI = results.Count > 0;
            }
        }
        return _IsPointUI;
    }

    private bool IsPointerOverUIObject()
    {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerEventData, results);
        return results.Count > 0;
    }

    private bool IsMultiPointTouched()
    {
        // Two or more touches count as multi-point, and only on devices that report touch support.
        if (Input.touchSupported && Input.touchCount > 1)
        {
            return true;
        }
        return false;
    }

    public void FlipY(bool b)
    {
        // Only modes active in the hierarchy receive flips; the setters below go to every
        // registered mode, active or not.
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Value && item.Value.gameObject.activeInHierarchy)
            {
                item.Value.FlipY(b);
            }
        }
    }

    public void FlipX(bool b)
    {
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Value && item.Value.gameObject.activeInHierarchy)
            {
                item.Value.FlipX(b);
            }
        }
    }

    public void SetXRotate(float rot)
    {
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Value)
            {
                item.Value.SetXRotate(rot);
            }
        }
    }

    public void SetZRotate(float rot)
    {
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Value)
            {
                item.Value.SetZRotate(rot);
            }
        }
    }

    public void UpdatePositionRaw()
    {
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Value)
            {
                item.Value.UpdatePositionRaw();
            }
        }
    }

    public void ReSetFlipXY()
    {
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Value)
            {
                item.Value.ResetFlipXY();
            }
        }
    }

    public void EnablePatrol(bool b)
    {
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic)
        {
            if (item.Value)
            {
                item.Value.EnablePatrol(b);
            }
        }
    }

    public void OnResetRotation()
    {
        // Skipped unless the gyro sphere is active and enabled; of the cases in EnablePanoMode,
        // only EPM_SPHEREIN enables it.
        if (_GyroSphereController.isActiveAndEnabled)
        {
            _GyroSphereController.OnResetRotation();
        }
    }
}
