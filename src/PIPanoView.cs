/*
 * Awake collects every MeshRenderer except the compare sphere and maps each child PanoModeBase, by
 * its GameObject name, to a mode, leaving all of them inactive; Start then turns on the asteroid
 * mode. Picture setters write into the materials of the collected renderers, whichever mode shows
 * them. The recognizers this component requires deliver gesture messages to it, which it forwards
 * to the current mode after filtering out pointers over the UI. Mode-wide settings reach the modes
 * through ForModes, some only the active one, some all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The pano view of local photos and videos, the twin of PiPanoView_8k: its mode children are named after
/// EPANOMESHMODE, and it puts the decoded picture on their meshes.
/// </summary>
[RequireComponent(typeof(TapRecognizer))]
[RequireComponent(typeof(DragRecognizer))]
[RequireComponent(typeof(PinchRecognizer))]
[RequireComponent(typeof(PISimpleFingerRecognizer))]
public class PIPanoView : MonoSingleton<PIPanoView>
{
    public enum EPANOMESHMODE
    {
        EPM_NONE = -1,
        EPM_SPHEREIN,
        EPM_SPHEREOUT,
        EPM_SPHEREASTEROID,
        EPM_VR,
        EPM_RAWPLANE
    }

    /// <summary>
    /// EPM_NONE until EnablePanoMode finds a matching child, so Current stays null before Start.
    /// </summary>
    [HideInInspector]
    public EPANOMESHMODE _CurrentMode = EPANOMESHMODE.EPM_NONE;

    /// <summary>
    /// Keys come from child names; two children parsing to the same value make Add throw in Awake.
    /// </summary>
    public Dictionary<EPANOMESHMODE, PanoModeBase> _ModeDic = new Dictionary<EPANOMESHMODE, PanoModeBase>();

    /// <summary>
    /// Set only on a drag's Started phase and kept for the rest of that drag.
    /// </summary>
    private bool _IsPointUI;
    // Every mesh of the view but the compare sphere: the picture goes on these.
    private MeshRenderer[] mRenderers;

    public override void Awake()
    {
        base.Awake();
        // Taken once, inactive children included; renderers added after Awake never get the
        // picture.
        mRenderers = GetComponentsInChildren<MeshRenderer>(true).Where(r => !r.CompareTag("SphereMesh_Compare")).ToArray();
        foreach (PanoModeBase mode in GetComponentsInChildren<PanoModeBase>(true))
        {
            // Off here so that no mode runs until EnablePanoMode picks one.
            mode.gameObject.SetActive(false);
            // The name must match an EPANOMESHMODE member ignoring case ("epm_vr" works); any
            // other name makes Enum.Parse throw and ends the loop.
            _ModeDic.Add((EPANOMESHMODE)Enum.Parse(typeof(EPANOMESHMODE), mode.gameObject.name, true), mode);
        }
    }

    private void Start()
    {
        EnablePanoMode(EPANOMESHMODE.EPM_SPHEREASTEROID);
    }

    // The leaving mode's OnDisable runs before the new one's OnEnable.
    public void EnablePanoMode(EPANOMESHMODE emode)
    {
        // When emode has no child, every mode ends inactive and _CurrentMode keeps its previous
        // value.
        foreach (KeyValuePair<EPANOMESHMODE, PanoModeBase> item in _ModeDic.Where(m => m.Key != emode))
            item.Value.gameObject.SetActive(false);
        PanoModeBase next;
        if (_ModeDic.TryGetValue(emode, out next))
        {
            _CurrentMode = emode;
            next.gameObject.SetActive(true);
        }
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Null while _CurrentMode is EPM_NONE or names no child.
    /// </summary>
    private PanoModeBase Current
    {
        get
        {
            PanoModeBase mode;
            return _ModeDic.TryGetValue(_CurrentMode, out mode) ? mode : null;
        }
    }

    public void SetTexture(Texture2D tex, Shader shader)
    {
        foreach (MeshRenderer r in mRenderers)
        {
            // A null shader keeps each material's own shader and swaps only the texture.
            if (shader != null)
                r.material.shader = shader;
            r.material.mainTexture = tex;
        }
    }

    // A video frame comes as three planes, each under its own shader property.
    public void SetTextureYUV(Texture tex, Shader shader, string prop)
    {
        foreach (MeshRenderer r in mRenderers)
        {
            // Replaced only when the name differs, so the three per-frame plane calls keep one
            // shader; shader must not be null.
            if (r.material.shader == null || r.material.shader.name != shader.name)
                r.material.shader = shader;
            r.material.SetTexture(prop, tex);
        }
    }

    public void SetCompareTexture(Texture2D tex)
    {
        // FindObjectsOfTypeAll also finds inactive objects, so the compare sphere gets the texture
        // while hidden.
        foreach (MeshRenderer r in Resources.FindObjectsOfTypeAll<MeshRenderer>().Where(m => m.CompareTag("SphereMesh_Compare")))
            r.material.mainTexture = tex;
    }

    public void SetCompareMode(bool b)
    {
        ForModes(m => m.SetCompareMode(b), true);
    }

    public void SetCompareView(bool b)
    {
        if (Current != null)
            Current.SetCompareView(b);
    }

    // The test panel's view: the sphere seen from inside.
    public void SetPreviewMode()
    {
        EnablePanoMode(EPANOMESHMODE.EPM_SPHEREIN);
    }

    private void ForModes(Action<PanoModeBase> call, bool activeOnly)
    {
        foreach (PanoModeBase mode in _ModeDic.Values)
        {
            // The Unity bool test skips destroyed modes; activeOnly keeps only those whose
            // GameObject is active in the hierarchy.
            if (mode && (!activeOnly || mode.gameObject.activeInHierarchy))
                call(mode);
        }
    }

    /// <summary>
    /// Flips reach only the active mode, while rotation, reset and patrol also reach inactive ones.
    /// </summary>
    public void FlipX(bool b) { ForModes(m => m.FlipX(b), true); }
    public void FlipY(bool b) { ForModes(m => m.FlipY(b), true); }
    public void SetZRotate(float rot) { ForModes(m => m.SetZRotate(rot), false); }
    public void UpdatePositionRaw() { ForModes(m => m.UpdatePositionRaw(), false); }
    public void ReSetFlipXY() { ForModes(m => m.ResetFlipXY(), false); }
    public void EnablePatrol(bool b) { ForModes(m => m.EnablePatrol(b), false); }

    // A drag that began over the UI, or is over it now, reaches the mode as null.
    public void OnDrag(DragGesture gesture)
    {
        // A drag begun over the UI keeps sending null for all its phases, even after the pointer
        // leaves the UI; one begun outside sends null only for events while over the UI.
        if (gesture.Phase == ContinuousGesturePhase.Started)
            _IsPointUI = IsPointerOverUIObject();
        bool pass = !_IsPointUI && !IsPointerOverUIObject();
        if (Current != null)
            Current.OnDrag(pass ? gesture : null);
    }

    public void OnPinch(PinchGesture gesture)
    {
        // Pinches are also dropped while the waiting view is up.
        if (IsPointerOverUIObject() || (PIWaitingView.mInstance != null && PIWaitingView.mInstance.IsWaitingView()))
            return;
        if (Current != null)
            Current.OnPinch(gesture);
    }

    public void OnTap(TapGesture gesture)
    {
        if (!IsPointerOverUIObject() && Current != null)
            Current.OnTap(gesture);
    }

    public void OnDoubleTap(TapGesture gesture)
    {
        if (!IsPointerOverUIObject() && Current != null)
            Current.OnDoubleTap(gesture);
    }

    /// <summary>
    /// Finger down and up are not filtered by the UI test.
    /// </summary>
    public void OnSimpleFingerDown(object v)
    {
        if (Current != null)
            Current.OnSimpleFingerDown(v);
    }

    public void OnSimpleFingerUp(object v)
    {
        if (Current != null)
            Current.OnSimpleFingerUp(v);
    }

    private bool IsPointerOverUIObject()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }
}
