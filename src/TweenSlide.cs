using System;
using UnityEngine;

/// <summary>
/// Slides a panel between its resting local position and that position plus offset, which the
/// scene sets off-screen.
/// </summary>
public class TweenSlide : Tween
{
    public Vector3 offset;

    bool measured;
    Vector3 restPosition;

    public void BeginSlide(bool slideIn, float speed, float minOverlap, float maxOverlap, int snapbacks = 0, Action onComplete = null)
    {
        BeginFadeTo(slideIn, speed, minOverlap, maxOverlap, snapbacks, onComplete);
    }

    protected override void Prepare()
    {
        if (!measured)
        {
            measured = true;
            restPosition = transform.localPosition;
        }
    }

    protected override void Apply(float shown)
    {
        transform.localPosition = restPosition + offset * (1 - shown);
    }
}
