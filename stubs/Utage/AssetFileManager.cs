// Stand-in for Utage's file handling: path joining, the asset bundle target of this platform, and
// files from the asset server, which here are blank placeholder textures (nothing is drawn).
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Utage
{
    public static class FilePathUtil
    {
        /// <summary>Joins two parts of a path or URL with one '/'.</summary>
        public static string Combine(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1)) return path2;
            if (string.IsNullOrEmpty(path2)) return path1;
            return path1.TrimEnd('/', '\\') + "/" + path2.TrimStart('/', '\\');
        }
    }

    /// <summary>The platforms asset bundles are built for.</summary>
    public enum AssetBundleTargetFlags
    {
        Android,
        iOS,
        WebGL,
        Windows,
        OSX,
        Linux,
    }

    public static class AssetBundleHelper
    {
        /// <summary>The asset bundle target of the platform this player runs on.</summary>
        public static AssetBundleTargetFlags RuntimeAssetBundleTarget()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return AssetBundleTargetFlags.Windows;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return AssetBundleTargetFlags.OSX;
            return AssetBundleTargetFlags.Linux;
        }
    }

    /// <summary>A file from the asset server.</summary>
    public class AssetFile
    {
        internal AssetFile(string fileName)
        {
            FileName = fileName;
            Texture = new Texture2D { name = Path.GetFileNameWithoutExtension(fileName) };
            IsLoadEnd = true;
        }

        public string FileName { get; }

        public bool IsLoadEnd { get; }

        public Texture2D Texture { get; }
    }

    public static class AssetFileManager
    {
        private static readonly Dictionary<string, AssetFile> Files = new Dictionary<string, AssetFile>();

        /// <summary>The file at path, loaded once and shared; the asset server is not reached, so it is a blank texture ready at once.</summary>
        public static AssetFile Load(string path, object referenceObj)
        {
            AssetFile file;
            if (!Files.TryGetValue(path, out file)) Files[path] = file = new AssetFile(path);
            return file;
        }
    }
}
