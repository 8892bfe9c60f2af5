using System.Linq;
using UnityEngine;

/// <summary>
/// One component of its kind in the scene: Instance finds it, inactive ones too, or creates it.
/// </summary>
public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T mInstance;

    public static T Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = Resources.FindObjectsOfTypeAll<T>().FirstOrDefault();
                if (mInstance == null)
                    mInstance = new GameObject(typeof(T).Name).AddComponent<T>();
            }
            return mInstance;
        }
    }

    public virtual void Awake()
    {
        if (mInstance == null)
            mInstance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (mInstance == this)
            mInstance = null;
    }
}
