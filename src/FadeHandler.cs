/*
 * Runs a staged fade over a list of parent faders and all their descendants, then calls one
 * completion action. BeginFade puts each fader and the Image and Text tweens below it in their
 * start state. It also starts a pooled SimpleTimer for each fader, with a delay that grows down
 * the list. When a timer fires, OnTimerComplete starts that fader's tween and its descendants'
 * tweens. Only the parent tweens report back, and OnSingleFadeComplete invokes the action once all
 * of them have. One fade runs at a time.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class FadeHandler : MonoBehaviour
{
    public int slideOffset = 30;
    public int snapbacks;
    public float fadeInSpeed = 1;
    public float fadeOutSpeed = 1;
    public float minOverlap = 1;
    public float maxOverlap = 1;

    public float fadeInDelay = 0.2f;
    public float fadeOutDelay = 0.1f;


    public PoolObject timerPrefab;
    /// <summary>
    /// Number of parent faders still running; together with onAllFadersComplete it marks a fade in
    /// progress.
    /// </summary>
    int remaining = 0;
    bool fadeIn;
    System.Action onAllFadersComplete;

    ObjectPool timerPool;

    public bool BeginFade(bool fadeIn, List<TweenFadeTo> parentFaders, System.Action onFadersComplete)
    {
        if(timerPool == null)
        {
            // Created on first use; every timer the pool holds is moved under this object's
            // parent.
            timerPool = new ObjectPool(timerPrefab, 10, 1000);
            var timers = timerPool.RetrieveAll();
            var parent = transform.parent;

            for (int i = 0; i < timers.Count; i++)
            {
                timers[i].transform.parent = parent;
            }
        }

        if (parentFaders == null)
        {
            Debug.LogError("No faders given.");
            return false;
        }

        // Busy while an action is pending or faders remain.
        if (onAllFadersComplete != null || remaining != 0)
        {
            Debug.Log("Phase change already in progress. Action Is Null? " + (onAllFadersComplete == null) + ". Remaining? " + remaining + ".");
            return false;
        }

        if (onFadersComplete == null) {
            Debug.LogError("OnFadersComplete can not be null.");
            return false;
        }

        this.fadeIn = fadeIn;
        var delay = 0f;

        for (int i = 0; i < parentFaders.Count; i++)
        {
            var fader = parentFaders[i];
            var timer = timerPool.Retrieve().GetComponent<SimpleTimer>();
            // Staggered start: with fadeInDelay 0.2, three faders start after 0, 0.2 and 0.4
            // seconds.
            timer.lifetime = delay;
            timer.Begin(OnTimerComplete, fader.gameObject);

            delay += fadeIn ? fadeInDelay : fadeOutDelay;
            fader.SetPositions(slideOffset);
            fader.Setup(this.fadeIn);

            // Puts every descendant tween in its start state now, before the parent's timer fires.
            BeginChildren(false, fader.gameObject);
        }

        onAllFadersComplete = onFadersComplete;
        // Set after the timers start; they only call back from a later Update.
        remaining = parentFaders.Count;

        // An empty list completes at once: remaining goes to -1, is clamped to 0, and the action
        // runs before BeginFade returns.
        if (remaining <= 0)
        {
            Debug.Log("No faders given. Stopping early.");
            OnSingleFadeComplete();
        }

        return true;
    }

    void OnTimerComplete(GameObject gameObject)
    {
        gameObject.GetComponent<TweenFadeTo>().BeginFadeTo(fadeIn, fadeIn ? fadeInSpeed : fadeOutSpeed, minOverlap, maxOverlap, snapbacks, OnSingleFadeComplete);
        BeginChildren(true, gameObject);
    }

    void BeginChildren(bool begin, GameObject parent)
    {
        foreach(Transform child in parent.transform)
        {
            var image = child.GetComponent<Image>();
            var text = child.GetComponent<Text>();
            if(image != null)
            {
                var tic = child.GetComponent<TweenImageColor>();

                // A tween is added on the first visit and keeps the colours captured then: from
                // transparent to the colour the element had at that time.
                if(tic == null)
                {
                    tic = child.gameObject.AddComponent<TweenImageColor>();
                    var start = image.color;
                    tic.startColor = new Color(start.r, start.g, start.b, 0);
                    tic.endColor = start;
                }

                if (begin)
                {
                    tic.BeginFadeTo(fadeIn, fadeIn ? fadeInSpeed : fadeOutSpeed, minOverlap, maxOverlap, snapbacks, null);
                }
                else
                {
                    tic.Setup(fadeIn);
                }
            }

            if(text != null)
            {
                var ttc = child.GetComponent<TweenTextColor>();

                if (ttc == null)
                {
                    ttc = child.gameObject.AddComponent<TweenTextColor>();
                    var start = text.color;
                    ttc.startColor = new Color(start.r, start.g, start.b, 0);
                    ttc.endColor = start;
                }

                if (begin)
                {
                    ttc.BeginFadeTo(fadeIn, fadeIn ? fadeInSpeed : fadeOutSpeed, minOverlap, maxOverlap, snapbacks, null);
                }
                else
                {
                    ttc.Setup(fadeIn);
                }
            }

            // Recurses so every level of descendants is covered, not just direct children.
            BeginChildren(begin, child.gameObject);
        }
    }

    void OnSingleFadeComplete()
    {
        remaining--;

        if (remaining <= 0)
        {
            remaining = 0;

            if (onAllFadersComplete != null)
            {
                var act = onAllFadersComplete;
                // Cleared before the call, so the action can start a new fade without it being
                // refused.
                onAllFadersComplete = null;
                act();
            }
        }
    }
}
