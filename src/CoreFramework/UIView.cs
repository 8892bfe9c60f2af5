/*
 * Pages and panels show and hide by switching their GameObject's active state. Controllers and
 * views find each other through Controller.Find, which searches all loaded objects instead of a
 * registry, so an inactive view is still found.
 */
using System.Linq;
using UnityEngine;

namespace CoreFramework
{
    public class ViewBase : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    /// <summary>
    /// A page or panel of the UI: shown and hidden by activating its GameObject.
    /// </summary>
    public class UIView : ViewBase
    {
        protected virtual void Start() { }
        protected virtual void OnDestroy() { }

        public virtual void Show()
        {
            gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        public T ControllerInstance<T>() where T : Controller
        {
            return Controller.Find<T>();
        }

        protected void SetTransformZero(GameObject go, GameObject parent)
        {
            // SetParent keeps the world position here, so the three resets below are what place
            // the object at the parent's origin with its rotation and scale.
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = Vector3.one;
        }

        protected T GetFirstComponentInChildren<T>() where T : Component
        {
            // Passing true also searches inactive children, and the object itself is checked
            // first.
            return GetComponentInChildren<T>(true);
        }
    }

    /// <summary>
    /// Reacts to messages and drives the views.
    /// </summary>
    public class Controller : MonoBehaviour
    {
        protected virtual void Start() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        /// <summary>
        /// Returns null when no object of the type is loaded; with several, the first one returned
        /// wins.
        /// </summary>
        internal static T Find<T>() where T : Object
        {
            return Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
        }

        // Views that start inactive are found too.
        public T ViewInstance<T>() where T : UIView
        {
            return Find<T>();
        }
    }
}
