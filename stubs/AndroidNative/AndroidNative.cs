// Stand-in for Stan's Assets Android Native (global namespace): package checks, local
// notifications, permissions and the share intent. Nothing reaches a device: each request is printed.
using System;
using UnityEngine;

public static class AndroidNativeUtility
{
    /// <summary>Raised with the answer to a package check; the game asks for none.</summary>
    public static event Action<AN_PackageCheckResult> OnPackageCheckResult;
}

/// <summary>Whether a package is installed on the device.</summary>
public class AN_PackageCheckResult
{
    public AN_PackageCheckResult(string packageName, bool isSucceeded)
    {
        this.packageName = packageName;
        IsSucceeded = isSucceeded;
    }

    public bool IsSucceeded { get; }

    public string packageName { get; }
}

/// <summary>Local notifications: each one scheduled or cancelled is printed.</summary>
public class AndroidNotificationManager
{
    private static readonly AndroidNotificationManager _instance = new AndroidNotificationManager();

    private int _lastId;

    private AndroidNotificationManager()
    {
    }

    public static AndroidNotificationManager Instance => _instance;

    /// <summary>Schedules a notification the given seconds from now; returns its id.</summary>
    public int ScheduleLocalNotification(string title, string message, int seconds)
    {
        _lastId++;
        Debug.Log("[AndroidNative] notification " + _lastId + " in " + seconds + " s: " + title + ": " + message);
        return _lastId;
    }

    public void CancelAllLocalNotifications()
    {
        Debug.Log("[AndroidNative] notifications cancelled");
    }
}

public enum AN_Permission
{
    ACCESS_DOWNLOAD_MANAGER
}

public class PermissionsManager
{
    private static readonly PermissionsManager _instance = new PermissionsManager();

    private PermissionsManager()
    {
    }

    public static PermissionsManager Instance => _instance;

    public void RequestPermissions(params AN_Permission[] permissions)
    {
        Debug.Log("[AndroidNative] permissions requested: " + string.Join(", ", permissions));
    }
}

public static class AndroidSocialGate
{
    /// <summary>Opens the share sheet, limited to apps whose package name holds the pattern.</summary>
    public static void StartShareIntent(string caption, string message, Texture2D texture, string packageNamePattern)
    {
        Debug.Log("[AndroidNative] share to " + packageNamePattern + ": " + caption + ": " + message);
    }
}
