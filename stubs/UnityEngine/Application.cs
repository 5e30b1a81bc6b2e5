// Stand-in for Unity's UnityEngine.Application, Time, Screen, SleepTimeout, QualitySettings, iPhone and
// iPhoneGeneration: scene loading through the start's scene table, the fixed frame clock, the screen size the start
// sets, the quality levels (one per device class, in the order QualitySetter's level constants index them), and the
// device generation (Unknown, as off iOS, unless set).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(Engine.AssetsPath, "StreamingAssets"); }
        }

        public static bool isLoadingLevel
        {
            get { return Engine.IsLoadingLevel; }
        }

        public static void LoadLevel(string name)
        {
            Engine.QueueLoad(name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            Engine.QueueLoad(name, true);
        }

        public static void OpenURL(string url)
        {
            // This stub only prints the address, where Unity opens it.
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Engine.Quit();
        }
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.Clock; }
        }

        public static float deltaTime
        {
            // This is always the fixed 1/60 s step here, where Unity gives the measured length of
            // the last frame.
            get { return Engine.FrameStep; }
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return Engine.ScreenWidth; }
        }

        public static int height
        {
            get { return Engine.ScreenHeight; }
        }

        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        private static readonly string[] _names = { "iphone", "iphone-retina", "iphone5", "ipad", "ipad-retina" };
        private static int _level = 3;

        public static string[] names
        {
            get { return _names; }
        }

        public static int GetQualityLevel()
        {
            return _level;
        }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // applyExpensiveChanges is ignored here, unlike Unity.
            _level = Math.Clamp(index, 0, _names.Length - 1);
        }
    }

    public static class iPhone
    {
        public static iPhoneGeneration generation
        {
            get { return Engine.DeviceGeneration; }
        }
    }

    public enum iPhoneGeneration
    {
        Unknown,
        iPhone,
        iPhone3G,
        iPhone3GS,
        iPodTouch1Gen,
        iPodTouch2Gen,
        iPodTouch3Gen,
        iPad1Gen,
        iPhone4,
        iPodTouch4Gen,
        iPad2Gen,
        iPhone4S,
        iPad3Gen,
        iPhone5,
        iPodTouch5Gen,
        iPadMini1Gen,
        iPad4Gen,
        iPhone5C,
        iPhone5S,
        iPadMini2Gen,
        iPad5Gen,
        iPhone6,
        iPhone6Plus,
        iPhoneUnknown,
        iPadUnknown,
        iPodTouchUnknown
    }
}
