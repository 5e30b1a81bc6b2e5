/*
 * Picks a quality level from the running device's generation when the component wakes, applies it
 * through Unity's QualitySettings and keeps it in the static CurrentQualityLevel. SelectQuality
 * looks the generation up in five device arrays, one per mobile level, and also clears
 * ShouldShowLoadingsToMenu for some models. The static helpers then scale floats and vectors by a
 * per-level factor, undo that scaling, or report the device family. Most of them read
 * QualitySettings.GetQualityLevel() rather than CurrentQualityLevel, so they only give
 * level-specific results after Awake has set the Unity level.
 */
using UnityEngine;

public class QualitySetter : MonoBehaviour
{
    /// <summary>
    /// Each level number is passed straight to QualitySettings.SetQualityLevel and used to index
    /// QualitySettings.names, so levels 0 to 4 must match the order of the project's quality
    /// levels. Level 5 is never passed to Unity here, because SetQualityToLevel swaps it for level
    /// 4.
    /// </summary>
    public const int QualityLevelIphone = 0;
    public const int QualityLevelIphoneRetina = 1;
    public const int QualityLevelIphone5 = 2;
    public const int QualityLevelIpad = 3;
    public const int QualityLevelIpadRetina = 4;
    public const int QualityLevelDesktop = 5;

    /// <summary>
    /// Factors are relative to the iPad retina level, which is 1; a length authored for that level
    /// is multiplied by the factor of the running level.
    /// </summary>
    public const float ScaleFactorIphone = 30f/128f; // 0.234375
    public const float ScaleFactorIphoneRetina = 30f/64f; // 0.46875
    public const float ScaleFactorIphone5 = 30f/64f; // 0.46875
    public const float ScaleFactorIpad = 30f/60f; // 0.5
    public const float ScaleFactorIpadRetina = 1f; // 1f
    public const float ScaleFactorDesktop = 1f; // 1f

    /// <summary>
    /// Shared by every instance and by the static helpers, and written in Awake. Desktop() reads
    /// this field, and it is the only place where level 5 survives.
    /// </summary>
    public static int CurrentQualityLevel;

    public string QualityName;
    /// <summary>
    /// Used only when the device generation is in none of the arrays below.
    /// </summary>
    public int DefaultQualityLevel;

    /// <summary>
    /// The unknown iPhone and iPod generations land here at the lowest level, not on
    /// DefaultQualityLevel.
    /// </summary>
    private iPhoneGeneration[] devices_iphone = new[] // QualityLevel 0
                                                              {
                                                                  iPhoneGeneration.iPhone,
                                                                  iPhoneGeneration.iPhone3G,
                                                                  iPhoneGeneration.iPhone3GS,
                                                                  iPhoneGeneration.iPhoneUnknown,
                                                                  iPhoneGeneration.iPodTouch1Gen,
                                                                  iPhoneGeneration.iPodTouch2Gen,
                                                                  iPhoneGeneration.iPodTouch3Gen,
                                                                  iPhoneGeneration.iPodTouchUnknown
                                                              };

    private iPhoneGeneration[] devices_iphone_retina = new[] // QualityLevel 1
    {
        iPhoneGeneration.iPhone4, iPhoneGeneration.iPhone4S, iPhoneGeneration.iPodTouch4Gen
    };

    /// <summary>
    /// The iPhone 6 and 6 Plus share the iPhone 5 level and its scale factor.
    /// </summary>
    private iPhoneGeneration[] devices_iphone5 = new [] // QualityLevel 2
                                                     {
                                                         iPhoneGeneration.iPhone5, iPhoneGeneration.iPhone5C,
                                                         iPhoneGeneration.iPhone5S, iPhoneGeneration.iPodTouch5Gen,
                                                         iPhoneGeneration.iPhone6, iPhoneGeneration.iPhone6Plus
                                                     };

    private iPhoneGeneration[] devices_ipad = new[] // QualityLevel 3
                                          {
                                              iPhoneGeneration.iPad1Gen, iPhoneGeneration.iPad2Gen,
                                              iPhoneGeneration.iPadMini1Gen, iPhoneGeneration.iPadUnknown
                                          };

    private iPhoneGeneration[] devices_ipad_retina = new[] // QualityLevel 4
                                          {
                                              iPhoneGeneration.iPad3Gen, iPhoneGeneration.iPad4Gen,
                                              iPhoneGeneration.iPad5Gen,
                                              iPhoneGeneration.iPadMini2Gen
                                          };
    /// <summary>
    /// Starts true and is only ever cleared, in SelectQuality, for the generations listed there;
    /// nothing in this class sets it back to true.
    /// </summary>
    public static bool ShouldShowLoadingsToMenu = true;

    void Awake()
    {
        // The running device's generation picks the level; an unknown one, as on a desktop build,
        // gets DefaultQualityLevel.
        CurrentQualityLevel = SelectQuality(iPhone.generation);
        // Keeps the screen from dimming or locking while the app runs.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetQualityToLevel(CurrentQualityLevel);
    }

    /// <summary>
    /// Linear scan for an exact enum match; an empty array gives false.
    /// </summary>
    private bool DevicesArrayContains(iPhoneGeneration[] devices, iPhoneGeneration target)
    {
        foreach (var t in devices)
        {
            if (t == target)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the loading flag as a side effect, then tries the arrays from iPad retina down to plain
    /// iPhone and returns the first match. No generation sits in two arrays, so the order does not
    /// change the result; for example iPhone4S misses the first three arrays and returns 1.
    /// </summary>
    private int SelectQuality(iPhoneGeneration currentDeviceGeneration)
    {
        if (currentDeviceGeneration == iPhoneGeneration.iPad5Gen      || 
            currentDeviceGeneration == iPhoneGeneration.iPad4Gen      ||
            currentDeviceGeneration == iPhoneGeneration.iPhone5       ||
            currentDeviceGeneration == iPhoneGeneration.iPhone5S      ||
            currentDeviceGeneration == iPhoneGeneration.iPhone5C      ||
            currentDeviceGeneration == iPhoneGeneration.iPadMini2Gen    )
        {
            ShouldShowLoadingsToMenu = false;
        }

        if (DevicesArrayContains(devices_ipad_retina, currentDeviceGeneration))
            return QualityLevelIpadRetina;
        if (DevicesArrayContains(devices_ipad, currentDeviceGeneration))
            return QualityLevelIpad;
        if (DevicesArrayContains(devices_iphone5, currentDeviceGeneration))
            return QualityLevelIphone5;
        if (DevicesArrayContains(devices_iphone_retina, currentDeviceGeneration))
            return QualityLevelIphoneRetina;
        if (DevicesArrayContains(devices_iphone, currentDeviceGeneration))
            return QualityLevelIphone;
        return DefaultQualityLevel;
    }

    /// <summary>
    /// The desktop branch is chosen by CurrentQualityLevel, which Awake has just set to the same
    /// value it passes as level. Desktop runs at Unity level 4, so every helper that reads
    /// GetQualityLevel treats a desktop like an iPad retina, with scale factor 1 and iPad() and
    /// iPadRetina() both true.
    /// </summary>
    void SetQualityToLevel(int level)
    {
        if (CurrentQualityLevel == QualityLevelDesktop)
        {
            // The true argument lets Unity apply expensive changes such as anti-aliasing right
            // away.
            QualitySettings.SetQualityLevel(QualityLevelIpadRetina, true);
            QualityName = "Desktop";
            Debug.Log("<--- Changing graphics quality level to 'Desktop' --->");
        }
        else
        {
            QualitySettings.SetQualityLevel(level, true);
            QualityName = QualitySettings.names[level];
            Debug.Log("<--- Changing graphics quality level to '" + QualityName + "' --->");
        }
    }

    /// <summary>
    /// Applies the float overload to each component; the Vector2 overload below does the same.
    /// </summary>
    public static Vector3 ApplyQualityDurty(Vector3 vector)
    {
        return new Vector3(ApplyQualityDurty(vector.x), ApplyQualityDurty(vector.y), ApplyQualityDurty(vector.z));
    }

    public static Vector2 ApplyQualityDurty(Vector2 vector)
    {
        return new Vector2(ApplyQualityDurty(vector.x), ApplyQualityDurty(vector.y));
    }

    /// <summary>
    /// Scales without rounding by the factor of the level Unity is running; for example 128 at
    /// level 0 gives 30. Any level other than 0 to 4 returns x unchanged.
    /// </summary>
    public static float ApplyQualityDurty(float x)
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case QualityLevelIphone:
                return x * ScaleFactorIphone;
            case QualityLevelIphoneRetina:
                return x * ScaleFactorIphoneRetina;
            case QualityLevelIphone5:
                return x * ScaleFactorIphone5;
            case QualityLevelIpad:
                return x * ScaleFactorIpad;
            case QualityLevelIpadRetina:
                return x * ScaleFactorIpadRetina;
            default:
                return x;
        }
    }

    public static Vector3 ApplyQuality(Vector3 vector)
    {
        return new Vector3(ApplyQuality(vector.x), ApplyQuality(vector.y), ApplyQuality(vector.z));
    }

    public static Vector2 ApplyQuality(Vector2 vector)
    {
        return new Vector2(ApplyQuality(vector.x), ApplyQuality(vector.y));
    }

    /// <summary>
    /// Same per-level factors as ApplyQualityDurty, but the product goes through MathHelpers.Floor,
    /// with 2 as its second argument for levels 0 to 4 and 3 otherwise; for example 2 at level 3
    /// gives 1 before that call.
    /// </summary>
    public static float ApplyQuality(float x)
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case QualityLevelIphone:
                return MathHelpers.Floor(x * ScaleFactorIphone, 2);
            case QualityLevelIphoneRetina:
                return MathHelpers.Floor(x * ScaleFactorIphoneRetina, 2);
            case QualityLevelIphone5:
                return MathHelpers.Floor(x * ScaleFactorIphone5, 2);
            case QualityLevelIpad:
                return MathHelpers.Floor(x * ScaleFactorIpad, 2);
            case QualityLevelIpadRetina:
                return MathHelpers.Floor(x * ScaleFactorIpadRetina, 2);
            default:
                return MathHelpers.Floor(x, 3);
        }
    }

    /// <summary>
    /// Only level 0 is scaled, by half instead of its usual factor; every other level, including
    /// iPhone retina and iPhone 5, keeps x. For example 3 at level 0 gives 1.5 before
    /// MathHelpers.Floor.
    /// </summary>
    public static float ApplyQualityForiPhone(float x)
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case QualityLevelIphone:
                return MathHelpers.Floor(x * 0.5f, 3);
            default:
                return MathHelpers.Floor(x, 3);
        }
    }

    public static Vector2 ApplyQualityForiPhone(Vector2 vector)
    {
        return new Vector2(ApplyQualityForiPhone(vector.x), ApplyQualityForiPhone(vector.y));
    }


    public static Vector3 ApplyQualityForiPhone(Vector3 vector)
    {
        return new Vector3(ApplyQualityForiPhone(vector.x), ApplyQualityForiPhone(vector.y), ApplyQualityForiPhone(vector.z));
    }

    
    /// <summary>
    /// Divides by the level's factor to turn a scaled value back into iPad retina units, the
    /// reverse of ApplyQuality; for example 30 at level 0 gives 128 before MathHelpers.Floor. All
    /// factors are nonzero, so no case divides by zero.
    /// </summary>
    public static float ApplyQualityInversed(float x)
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case QualityLevelIphone:
                return MathHelpers.Floor(x / ScaleFactorIphone, 3);
            case QualityLevelIphoneRetina:
                return MathHelpers.Floor(x / ScaleFactorIphoneRetina, 3);
            case QualityLevelIphone5:
                return MathHelpers.Floor(x / ScaleFactorIphone5, 3);
            case QualityLevelIpad:
                return MathHelpers.Floor(x / ScaleFactorIpad, 3);
            case QualityLevelIpadRetina:
                return MathHelpers.Floor(x / ScaleFactorIpadRetina, 3);
            default:
                return MathHelpers.Floor(x, 3);
        }
    }

    public static Vector3 ApplyQualityInversed(Vector3 vector)
    {
        return new Vector3(ApplyQualityInversed(vector.x), ApplyQualityInversed(vector.y), ApplyQualityInversed(vector.z));
    }

    public static Vector2 ApplyQualityInversed(Vector2 vector)
    {
        return new Vector3(ApplyQualityInversed(vector.x), ApplyQualityInversed(vector.y));
    }

    /// <summary>
    /// Decided from the Unity level, so it is false on desktop, where that level is 4.
    /// </summary>
    public static bool Is_iPhone()
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case QualityLevelIphone:
                return true;
            case QualityLevelIphoneRetina:
                return true;
            case QualityLevelIphone5:
                return true;
            default:
                return false;
        }
    }

    public static bool iPhone5()
    {
        if (QualitySettings.GetQualityLevel() == QualityLevelIphone5)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Also true on desktop, because SetQualityToLevel runs desktops at Unity level 4.
    /// </summary>
    public static bool iPad()
    {
        switch (QualitySettings.GetQualityLevel())
        {
            case QualityLevelIpad:
                return true;
            case QualityLevelIpadRetina:
                return true;
            default:
                return false;
        }
    }

    public static bool iPadRetina()
    {
        if (QualitySettings.GetQualityLevel() == QualityLevelIpadRetina)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The only check that tells a desktop apart, since it reads CurrentQualityLevel rather than
    /// the Unity level.
    /// </summary>
    public static bool Desktop()
    {
        if (CurrentQualityLevel == QualityLevelDesktop)
        {
            return true;
        }

        return false;
    }
}
