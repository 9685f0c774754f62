/*
 * Half-open range test for ints: 3.IsBetween(0, 3) is false.
 */
using UnityEngine;

public static class Extensions
{
    public static bool IsBetween(this int value, int min, int max)
    {
        return (value >= min && value < max);
    }
}
