using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens the Text's colour from startColor (hidden) to endColor (shown).
/// </summary>
public class TweenTextColor : Tween
{
    public Color startColor;
    public Color endColor;

    protected override void Apply(float shown)
    {
        GetComponent<Text>().color = Color.Lerp(startColor, endColor, shown);
    }
}
