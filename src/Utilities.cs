using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Paths and the system's file manager.
/// </summary>
public static class Utilities {
    public static string GetParentInPath(string path) {
        return Path.GetDirectoryName(path);
    }

    /// <summary>
    /// Opens the folder, or reveals the file with select, in the system's file manager; false when
    /// the path doesn't exist or the file manager can't be started.
    /// </summary>
    public static bool OpenNativeFileBrowser(string path, bool select = false) {
        if (!File.Exists(path) && !Directory.Exists(path)) {
            return false;
        }
        try {
            if (OperatingSystem.IsWindows()) {
                Process.Start("explorer", select ? "/select,\"" + path + "\"" : "\"" + path + "\"");
            }
            else if (OperatingSystem.IsMacOS()) {
                Process.Start("open", select ? new[] { "-R", path } : new[] { path });
            }
            else {
                // xdg-open can't select a file, so the folder holding it opens.
                Process.Start("xdg-open", new[] { select ? GetParentInPath(path) : path });
            }
            return true;
        }
        catch (Exception e) {
            UnityEngine.Debug.LogWarning("Failed to open " + path + ": " + e.Message);
            return false;
        }
    }
}
