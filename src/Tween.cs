using System;
using UnityEngine;

/// <summary>
/// Shared timing of the tweens. Progress runs at speed shares of the tween a second (10 is a tenth
/// of a second); each snapback passes the end by an overlap between the two given values and comes
/// back. Apply gets 0 for the hidden or off-screen state and 1 for the shown, resting one, so a
/// fade or slide out runs the way back.
/// </summary>
public abstract class Tween : MonoBehaviour
{
    static readonly System.Random random = new System.Random();

    bool running;
    bool forward;
    float speed;
    float progress;
    float overlap;
    float length;
    Action onComplete;

    /// <summary>
    /// Puts the tween in its start state: hidden for a fade in, shown for a fade out.
    /// </summary>
    public void Setup(bool fadeIn)
    {
        Prepare();
        running = false;
        Apply(fadeIn ? 0 : 1);
    }

    public void BeginFadeTo(bool fadeIn, float speed, float minOverlap, float maxOverlap, int snapbacks = 0, Action onComplete = null)
    {
        Setup(fadeIn);
        forward = fadeIn;
        this.speed = speed;
        this.onComplete = onComplete;
        overlap = minOverlap + (maxOverlap - minOverlap) * (float)random.NextDouble();
        length = 1 + 2 * overlap * snapbacks;
        progress = 0;
        running = true;
    }

    void Update()
    {
        if (!running)
        {
            return;
        }

        progress = Mathf.Min(progress + speed * Time.deltaTime, length);
        float passed = progress <= 1 ? progress : 1 + overlap - Math.Abs((progress - 1) % (2 * overlap) - overlap);
        Apply(forward ? passed : 1 - passed);

        if (progress >= length)
        {
            running = false;
            Action complete = onComplete;
            onComplete = null;
            if (complete != null)
            {
                complete();
            }
        }
    }

    /// <summary>
    /// Called before the tween is first put anywhere, so it can note its resting state.
    /// </summary>
    protected virtual void Prepare()
    {
    }

    protected abstract void Apply(float shown);
}
