/*
 * Adds Color and string extension shortcuts: scaling a color's RGB in place by a factor, and
 * parsing a hex string into a color.
 */
using UnityEngine;

    public static class ColorExtensions
    {
        public static void reduce(this ref Color _color, float reduseAmount)
        {
            _color = new Color(_color.r * reduseAmount, _color.g * reduseAmount, _color.b * reduseAmount);
        }

        public static Color HexToColor(this string _hex) { return Helpers.HexToColor(_hex); }
    }
