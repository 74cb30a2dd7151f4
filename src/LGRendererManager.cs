using System.IO;
using UnityEngine;

/// <summary>
/// Drives the holographic display. The display is not attached here, so this keeps and logs what
/// it shows: the screen saver, a preview or a video.
/// </summary>
public class LGRendererManager : Singleton<LGRendererManager> {
    public static string Showing;

    public static void Show(string content) {
        Showing = content;
        Debug.Log("Display shows " + content);
    }

    public static void ShowScreenSaver() {
        Show("the screen saver");
    }

    /// <summary>
    /// The cached file as a texture; null while it is missing.
    /// </summary>
    public static Texture2D GetImage(DownloadableItem item) {
        string path = item.GetPath();
        if (!File.Exists(path)) {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        return texture;
    }

    /// <summary>
    /// Opens the item's page, asking the catalogue for it first when it is not known yet. Before
    /// the main scene is there it does nothing; Startup passes the id again once it is.
    /// </summary>
    public static void PassDeeplink(string id) {
        if (instance == null) {
            return;
        }
        if (BrowserItemManager.GetBrowserItemByID(id) != null) {
            LayoutManager.OpenInfoView(id);
            return;
        }
        string url = "http://library.renvoza.com/search/?q=" + WWW.EscapeURL(id) + "&field=id";
        System.Action<string> resolved = null;
        resolved = resolvedUrl => {
            if (resolvedUrl != url) {
                return;
            }
            DownloadManager.OnRequestedDataResolved -= resolved;
            if (BrowserItemManager.GetBrowserItemByID(id) != null) {
                LayoutManager.OpenInfoView(id);
            }
            else {
                Debug.LogWarning("No catalogue item " + id);
            }
        };
        DownloadManager.OnRequestedDataResolved += resolved;
        DownloadManager.RequestData(url);
    }
}
