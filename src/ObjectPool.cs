using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of a prefab, made available at first and handed out again once available; at most max
/// copies are made.
/// </summary>
public class ObjectPool
{
    PoolObject prefab;
    int max;
    List<PoolObject> objects = new List<PoolObject>();

    public ObjectPool(PoolObject prefab, int initial, int max)
    {
        this.prefab = prefab;
        this.max = max;

        for (int i = 0; i < initial; i++)
        {
            Create();
        }
    }

    PoolObject Create()
    {
        PoolObject obj = Object.Instantiate(prefab);
        obj.MakeAvailable();
        objects.Add(obj);
        return obj;
    }

    /// <summary>
    /// Returns an available object without taking it; null when none is available and max copies
    /// exist.
    /// </summary>
    public PoolObject Retrieve()
    {
        for (int i = 0; i < objects.Count; i++)
        {
            if (objects[i].IsAvailable())
            {
                return objects[i];
            }
        }

        return objects.Count < max ? Create() : null;
    }

    public List<PoolObject> RetrieveAll()
    {
        return new List<PoolObject>(objects);
    }
}
