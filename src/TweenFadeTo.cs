using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Slides its object between its resting local position and that position plus the slide offset
/// (upward), fading the object's own Image, if it has one, on the way.
/// </summary>
public class TweenFadeTo : Tween
{
    bool measured;
    Vector3 restPosition;
    Color shownColor;
    Image image;
    int slideOffset;

    /// <summary>
    /// Takes the current local position as the resting one.
    /// </summary>
    public void Recalculate()
    {
        Prepare();
        restPosition = transform.localPosition;
    }

    public void SetPositions(int slideOffset)
    {
        this.slideOffset = slideOffset;
    }

    /// <summary>
    /// Puts the object at rest and shown at once.
    /// </summary>
    public void AutoComplete()
    {
        Setup(false);
    }

    protected override void Prepare()
    {
        if (!measured)
        {
            measured = true;
            restPosition = transform.localPosition;
            image = GetComponent<Image>();
            if (image != null)
            {
                shownColor = image.color;
            }
        }
    }

    protected override void Apply(float shown)
    {
        transform.localPosition = restPosition + new Vector3(0, slideOffset * (1 - shown));
        if (image != null)
        {
            image.color = new Color(shownColor.r, shownColor.g, shownColor.b, shownColor.a * Mathf.Clamp01(shown));
        }
    }
}
