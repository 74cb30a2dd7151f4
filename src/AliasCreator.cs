using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Makes desktop shortcuts.
/// </summary>
public static class AliasCreator {
    /// <summary>
    /// A link to path on the desktop under the path's file name; false when it can't be made.
    /// </summary>
    public static bool CreateAliasWithPath(string path) {
        string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify);
        try {
            File.CreateSymbolicLink(Path.Combine(desktopPath, Path.GetFileName(path)), path);
            return true;
        }
        catch (Exception e) {
            Debug.LogWarning("Failed to create a shortcut to " + path + ": " + e.Message);
            return false;
        }
    }
}
