/*
 * Counts Time.deltaTime after Begin and, once lifetime is reached, turns off behaviorToEnable and
 * calls onComplete with actionParam. With a negative repeatInXtime the timer then disables itself,
 * which also makes it free again in a pool. Otherwise it waits repeatInXtime, turns the behaviour
 * back on and runs another lifetime; with lifetime 1 and repeatInXtime 2 the callback fires at 1,
 * 4 and 7 seconds.
 */
using UnityEngine;

public class SimpleTimer : PoolObject
{
    public float lifetime = 1;
    public bool autoStart;
    public MonoBehaviour behaviorToEnable;
    public float repeatInXtime = -1;

    private float timer;
    private bool began;

    public System.Action<GameObject> onComplete;
    public GameObject actionParam;
    bool executing;

    // Use this for initialization
    void Start() {
        if (autoStart)
        {
            Begin(null);
        }
    }

    public void Begin()
    {
        // Passes a null callback; actionParam keeps whatever a previous Begin set.
        Begin(null);
    }

    public void Begin(System.Action<GameObject> onComplete)
    {
        gameObject.SetActive(true);

        timer = 0;
        // Re-enabling the component takes it out of the pool's free set.
        enabled = true;
        began = true;
        this.onComplete = onComplete;
        executing = true;

        if (behaviorToEnable != null)
        {
            behaviorToEnable.enabled = true;
        }
    }

    public void Begin(System.Action<GameObject> onComplete, GameObject actionParam)
    {
        gameObject.SetActive(true);

        timer = 0;
        enabled = true;
        began = true;
        this.actionParam = actionParam;
        this.onComplete = onComplete;
        executing = true;

        if (behaviorToEnable != null)
        {
            behaviorToEnable.enabled = true;
        }
    }

    // Update is called once per frame
    void Update() {
        if (!began)
        {
            return;
        }

        timer += Time.deltaTime;

        if (executing && timer >= lifetime)
        {
            timer = 0;

            if (repeatInXtime < 0)
            {
                enabled = false;
            }
            else
            {
                executing = false;
            }

            if (behaviorToEnable != null)
            {
                behaviorToEnable.enabled = false;
            }

            if (onComplete != null)
            {
                onComplete(actionParam);
            }
        }
        else if (!executing && timer >= repeatInXtime)
        {
            if (behaviorToEnable != null)
            {
                behaviorToEnable.enabled = true;
            }
            timer = 0;
            executing = true;
        }
    }

    public void Stop()
    {
        // Pauses without disabling, so a stopped timer still counts as in use.
        began = false;
    }

    public override bool IsAvailable()
    {
        return !enabled;
    }

    public override void MakeAvailable()
    {
        enabled = false;
    }
}
