using UnityEngine;

/// <summary>
/// Base of the one-of-a-kind components of a scene that need nothing but a lookup. instance finds
/// the object even before its own Awake has run and while it is switched off.
/// </summary>
public abstract class SingletonB<T> : MonoBehaviour where T : SingletonB<T>
{
    private static T mInstance;

    public static T instance
    {
        get
        {
            if (mInstance == null)
            {
                T[] found = Resources.FindObjectsOfTypeAll<T>();
                if (found.Length > 0)
                {
                    mInstance = found[0];
                }
            }
            return mInstance;
        }
    }
}
