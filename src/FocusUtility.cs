using System.Diagnostics;

/// <summary>
/// The windows of this program.
/// </summary>
public static class FocusUtility {
    /// <summary>
    /// This process's main window handle; 0 without a window.
    /// </summary>
    public static int GetCurrentHandle() {
        return (int)Process.GetCurrentProcess().MainWindowHandle;
    }
}
