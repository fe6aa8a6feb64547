/*
 * Thin wrappers over int.Parse and float.Parse, so bad text throws a FormatException.
 */
using UnityEngine;

public static class CommonExtensions
{
    public static int toInt(this string stringValue)
    {
        return int.Parse(stringValue);
    }

    public static float toFloat(this string stringValue)
    {
        return float.Parse(stringValue);
    }
}
