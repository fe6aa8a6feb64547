/*
 * Static helpers for color conversion, time formatting and per-frame easing of a float toward a
 * target. The easing helpers come in two forms: smoothClose and linearClose return the new value,
 * while the Diff versions return only the step to add this frame. All four read Time.deltaTime, so
 * they are meant to be called once per frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Helpers {

    public Helpers()
    {
    }

    /// <summary>
    /// Alpha is dropped and digits are uppercase, so (255,128,0) gives "FF8000".
    /// </summary>
    public static string ColorToHex(Color32 color)
    {
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }
    /// <summary>
    /// Expects six hex digits with no leading '#', e.g. "FF8000" gives (255,128,0) with alpha 255;
    /// shorter or non-hex input throws.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    public static Color reduceColor(Color _color, float reduseAmount)
    {
        // The three-argument Color constructor sets alpha to 1, so any transparency in the input
        // is lost.
        return new Color(_color.r * reduseAmount, _color.g * reduseAmount, _color.b * reduseAmount);
    }

    public static string convertTime(float _time)
    {
        // Hours wrap away: 3725 seconds gives minutes 62 % 60 = 2 and seconds 5, shown as "02:05".
        float minutes = Mathf.Floor(_time / 60) % 60;
        float seconds = Mathf.Floor(_time) % 60;

        return string.Format("{0:00}:{1:00}", minutes, seconds);
    }

    public static float smoothClose(float _source, float _destination, float _speed,float _tol)
    {
        // Moves a fraction deltaTime*speed of the way to the target; with deltaTime 0.02 and speed
        // 5, source 0 and destination 10 give 1.
        float _smooth = (1.0f - Time.deltaTime * _speed) * _source + Time.deltaTime * _speed * _destination;

        // Snap once within tolerance so the value actually reaches the target instead of
        // approaching it forever.
        if (Mathf.Abs(_smooth - _destination) < _tol)
        {
            return _destination;
        }

        // A fraction above 1 (large frame time or speed) would overshoot, so clamp to the
        // destination in that case.
        if (_source < _destination)
        {
            if (_smooth > _destination)
            {
                return _destination;
            }
        }
        else if (_source > _destination)
        {
            if (_smooth < _destination)
            {
                return _destination;
            }
        }

        return _smooth;

    }

    public static float smoothCloseDiff(float _source, float _destination, float _speed, float _tol)
    {
        float _smooth = (1.0f - Time.deltaTime * _speed) * _source + Time.deltaTime * _speed * _destination;

        if (Mathf.Abs(_smooth - _destination) < _tol)
        {
            // Within tolerance the step is whatever distance remains, so adding it lands exactly
            // on the destination.
            return _destination - _source;
        }

        if (_source < _destination)
        {
            if (_smooth > _destination)
            {
                return 0;
            }
        }
        else if (_source > _destination)
        {
            if (_smooth < _destination)
            {
                return 0;
            }
        }

        return _smooth - _source;

    }


    public static float linearCloseDiff(float _source, float _destination, float _speed)
    {
        // Fixed speed in units per second toward the target; sign gives 0 when already there.
        float _smooth = _source + sign(_destination - _source) * Time.deltaTime * _speed;

        if (_source < _destination)
        {
            // Clamp the step to the remaining distance, e.g. 0.3 left with a step of 0.5 returns
            // 0.3.
            if (_smooth > _destination)
            {
                return _destination - _source;
            }
        }
        else if (_source > _destination)
        {
            if (_smooth < _destination)
            {
                return _destination - _source;
            }
        }else
        {
            return 0;
        }

        return _smooth - _source;

    }

    public static float linearClose(float _source, float _destination, float _speed)
    {
        float _smooth = _source + sign(_destination - _source) * Time.deltaTime * _speed;

        if (_source < _destination)
        {
            if (_smooth > _destination)
            {
                return _destination;
            }
        }
        else if (_source > _destination)
        {
            if (_smooth < _destination)
            {
                return _destination;
            }
        }else
        {
            return _destination;
        }

        return _smooth;

    }

    public static float sign(float _number)
    {
        if(_number > 0)
        {
            return 1.0f;
        }else if(_number < 0)
        {
            return -1.0f;
        }
        return 0.0f;
    }

    public static TextureFormat preferedFormat
    {
        get
        {
            return TextureFormat.ETC2_RGB;
        }
    }
}
