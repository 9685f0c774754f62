/*
 * Base for pooled objects: by default an object is free when its GameObject is inactive, and
 * releasing it deactivates it.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour
{
    private int age;

    public int Age
    {
        get
        {
            return age;
        }

        set
        {
            age = value;
        }
    }

    public virtual bool IsAvailable()
    {
        return !gameObject.activeSelf;
    }

    public virtual void MakeAvailable()
    {
        gameObject.SetActive(false);
    }
}
