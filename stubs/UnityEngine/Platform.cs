// Stand-in for the Unity engine: the device, screen and quality settings of a plain player.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        Japanese = 22,
        Unknown = 42
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    /// <summary>A portrait phone screen.</summary>
    public static class Screen
    {
        /// <summary>
        /// Fixed at 750 by 1334 in this stub, unlike Unity, which reports the actual screen or
        /// window size.
        /// </summary>
        public static int width => 750;
        public static int height => 1334;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// A fixed text in this stub, unlike Unity, which reports the device's model.
        /// </summary>
        public static string deviceModel => "UnityPlayer host";
        public static string operatingSystem => Environment.OSVersion.ToString();
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class LayerMask
    {
        private static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
    }

    /// <summary>The asset bundle cache: always ready; clearing empties the cache folder.</summary>
    public static class Caching
    {
        public static bool ready => true;

        public static Cache defaultCache => new Cache();
    }

    public struct Cache
    {
        public bool ClearCache()
        {
            var path = Path.Combine(Application.persistentDataPath, "Cache");
            if (Directory.Exists(path)) Directory.Delete(path, true);
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
