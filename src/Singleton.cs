using UnityEngine;


/// <summary>
/// A MonoBehaviour singleton. The first instance to wake, or to be looked up, is kept across scene
/// loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// The instance
    /// </summary>
    private static T _instance;

    #endregion
    /// <summary>
    /// The lock object
    /// </summary>
    private static object _lock = new object();

    /// <summary>
    /// The application is quitting
    /// </summary>
    static bool applicationIsQuitting = false;

    #region Methods

    /// <summary>
    /// Awake instance
    /// </summary>
    void Awake()
    {
        // Create runs before OnAwake, so subclasses can use Instance from OnAwake.
        this.Create();
        OnAwake();
    }

    public virtual void OnAwake() { }

    /// <summary>
    /// Create instance
    /// </summary>	
    void Create()
    {
        lock (_lock)
        {
            // A later duplicate leaves the existing instance in place and does not replace it.
            if (_instance != null)
            {
                return;
            }
            _instance = this.gameObject.GetComponent<T>();

            if (_instance == null)
            {
                Debug.LogError("Singleton Not Created.");
            }
            else
            {
                // Keeps the instance alive when a new scene loads.
                DontDestroyOnLoad(_instance);
            }
        }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>
    /// The instance.
    /// </value>	
    public static T Instance
    {
        get
        {
            // After the kept instance is destroyed, Instance returns null, so nothing creates a new
            // object while the app shuts down.
            if (applicationIsQuitting)
            {
                return null;
            }
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // When more than one object of type T exists, the first one found is returned
                    // and no new object is created.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        return _instance;
                    }

                    // When none exists, a new GameObject is created, named after the type, and
                    // kept across scene loads.
                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        singleton.name = "(singleton) " + typeof(T).ToString();

                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }
    }

    public void OnDestroy()
    {
        // A destroyed duplicate leaves the kept instance in use.
        if (_instance == this)
        {
            Singleton<T>.applicationIsQuitting = true;
        }
    }

    #endregion
}
