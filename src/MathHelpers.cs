using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rounding to a number of decimals, and the sums between screen pixels and world units of the
/// main camera.
/// </summary>
public static class MathHelpers
{
    public static float Round(float value, int digits)
    {
        float factor = (float)Math.Pow(10, digits);
        return (float)Math.Round(value * factor) / factor;
    }

    public static float Floor(float value, int digits)
    {
        float factor = (float)Math.Pow(10, digits);
        return Mathf.Floor(value * factor) / factor;
    }

    public static float Ceil(float value, int digits)
    {
        float factor = (float)Math.Pow(10, digits);
        return Mathf.Ceil(value * factor) / factor;
    }

    /// <summary>
    /// -1, 0 or 1: unlike Mathf.Sign, zero stays zero.
    /// </summary>
    public static float Sign(float value)
    {
        return value > 0 ? 1 : value < 0 ? -1 : 0;
    }

    public static float PixelsToUnits(float pixels)
    {
        return pixels * 2f * Camera.main.orthographicSize / Screen.height;
    }

    public static Vector2 Vector2PixelsToUnits(Vector2 pixels)
    {
        return new Vector2(PixelsToUnits(pixels.x), PixelsToUnits(pixels.y));
    }

    public static Rect UnitsToPixels(Rect units)
    {
        float unitsPerPixel = PixelsToUnits(1);
        return new Rect(units.x / unitsPerPixel, units.y / unitsPerPixel, units.width / unitsPerPixel, units.height / unitsPerPixel);
    }

    /// <summary>
    /// Screen pixels per point: 2 on the retina quality levels, else 1.
    /// </summary>
    public static float ContentScaleFactor()
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case QualitySetter.QualityLevelIphoneRetina:
            case QualitySetter.QualityLevelIphone5:
            case QualitySetter.QualityLevelIpadRetina:
                return 2f;
            default:
                return 1f;
        }
    }

    /// <summary>
    /// A point in units from the screen's lower left corner, made relative to the screen's centre.
    /// </summary>
    public static Vector2 ToCenterCoordinateSystem(Vector2 point)
    {
        return point - Vector2PixelsToUnits(new Vector2(Screen.width, Screen.height)) / 2f;
    }

    public static Vector2 Multiply(Vector2 a, Vector2 b)
    {
        return new Vector2(a.x * b.x, a.y * b.y);
    }

    public static Vector3 V2ToV3(Vector2 v, float z)
    {
        return new Vector3(v.x, v.y, z);
    }

    public static Vector2 PointAtMultipliedDistance(Vector2 center, Vector2 point, float sx, float sy)
    {
        return center + Multiply(point - center, new Vector2(sx, sy));
    }

    /// <summary>
    /// The decimal digits of a number, most significant first.
    /// </summary>
    public static List<int> NumberToDigits(int number)
    {
        var digits = new List<int>();
        do
        {
            digits.Insert(0, number % 10);
            number /= 10;
        }
        while (number > 0);
        return digits;
    }
}
