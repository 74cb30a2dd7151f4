/*
 * Reads Application.version into a static cache on the first GetVersionString call; Request
 * refreshes it.
 */
using UnityEngine;

/// <summary>
/// The program's version.
/// </summary>
public static class VersionManager {
    static string version;

    public static void Request() {
        version = Application.version;
    }

    public static string GetVersionString() {
        if (version == null) {
            Request();
        }
        return version;
    }
}
