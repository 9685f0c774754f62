using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the Image's colour from startColor (hidden) to endColor (shown).
/// </summary>
public class TweenImageColor : Tween
{
    public Color startColor;
    public Color endColor;

    protected override void Apply(float shown)
    {
        GetComponent<Image>().color = Color.Lerp(startColor, endColor, shown);
    }
}
