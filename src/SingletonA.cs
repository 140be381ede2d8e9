using UnityEngine;

/// <summary>
/// Base of the one-of-a-kind components of a scene. instance finds the object even before its own
/// Awake has run and while it is switched off, so others can reach it from their OnEnable.
/// Components that must outlive a scene load call DontDestroyOnLoad themselves.
/// </summary>
public abstract class SingletonA<T> : MonoBehaviour where T : SingletonA<T>
{
    /// <summary>
    /// The cached instance. A destroyed one compares equal to null, so the next lookup finds the
    /// current one.
    /// </summary>
    protected static T inst;

    private bool mInitialised;

    public static T instance
    {
        get
        {
            if (inst == null)
            {
                T[] found = Resources.FindObjectsOfTypeAll<T>();
                if (found.Length > 0)
                {
                    inst = found[0];
                }
            }
            if (inst != null)
            {
                inst.initialiseOnce();
            }
            return inst;
        }
    }

    /// <summary>
    /// Runs once for the instance, at its Awake or at the first lookup, whichever comes first.
    /// </summary>
    protected virtual void singletonInit()
    {
    }

    /// <summary>
    /// A subclass that declares its own Awake hides this one; its instance is then set up at the
    /// first lookup.
    /// </summary>
    private void Awake()
    {
        if (inst == null)
        {
            inst = (T)this;
        }
        if (inst == this)
        {
            initialiseOnce();
        }
    }

    private void initialiseOnce()
    {
        if (mInitialised)
        {
            return;
        }
        mInitialised = true;
        singletonInit();
    }
}
