/*
 * Finds a ScriptableObject of type T by name among the assets loaded from Resources, caching the
 * result per type. The first request for a type loads every T under Resources and stores that
 * list. Later requests for the same type only scan the cached list and skip null entries. When
 * names are duplicated, the first lookup returns the first match, while cached lookups return the
 * last.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuntimeReferenceManager
{
    static Dictionary<System.Type, List<ScriptableObject>> mCache = new Dictionary<System.Type, List<ScriptableObject>>();

    public static T GetRRSO<T>(string name) where T : ScriptableObject
    {
        T returnRRSO = null;

        if (mCache.ContainsKey(typeof(T)))
        {
            List<ScriptableObject> soList = mCache[typeof(T)];
            int count = soList.Count;
            for (int i = 0; i < count; ++i)
            {
                if (soList[i] == null)
                    continue;
                if (soList[i].name == name)
                    returnRRSO = soList[i] as T;
            }
        }
        else
        {
            var soList = new List<ScriptableObject>(Resources.LoadAll<T>(string.Empty));
            returnRRSO = soList.Find(e => e.name == name) as T;
            mCache.Add(typeof(T), soList);
        }

        return returnRRSO;
    }
}
