/*
 * Keeps unused waterfall instances for one prefab, handing them back last in, first out, and
 * instantiating a new one under the pool when none is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterfallsPool : MonoBehaviour
{
    private Waterfall prefab;
    private List<Waterfall> availableWaterfalls = new List<Waterfall>();

    public Waterfall GetObject()
    {
        Waterfall wt;
        int lastIndex = availableWaterfalls.Count - 1;
        if (lastIndex >= 0)
        {
            wt = availableWaterfalls[lastIndex];
            availableWaterfalls.RemoveAt(lastIndex);
            wt.gameObject.SetActive(true);
        }
        else
        {
            wt = Instantiate(prefab);
            wt.transform.SetParent(transform, false);
            // Marks the instance as pooled so its ReturnToPool adds it back here.
            wt.pool = this;
        }
        return wt;
    }

    public void AddObject(Waterfall wt)
    {
        wt.transform.SetParent(transform, false);
        availableWaterfalls.Add(wt);
    }

    /// <summary>
    /// Creates a new pool object on each call; outside the editor it survives scene loads, in the
    /// editor it does not. Waterfall keeps the result, so a prefab calls this again only when its
    /// pool is gone.
    /// </summary>
    public static WaterfallsPool GetPool(Waterfall prefab)
    {
        GameObject obj;
        WaterfallsPool pool;
        if (Application.isEditor)
        {
            obj = new GameObject(prefab.name + " Pool");
            if (obj)
            {
                pool = obj.AddComponent<WaterfallsPool>();
                if (pool)
                {
                    pool.prefab = prefab;
                    return pool;
                }
            }
        }
        obj = new GameObject(prefab.name + " Pool");
        DontDestroyOnLoad(obj);
        pool = obj.AddComponent<WaterfallsPool>();
        pool.prefab = prefab;
        return pool;
    }
}
