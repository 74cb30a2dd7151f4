/*
 * Downloads stream into a side file that is moved into place only when complete, so a file at an
 * item's path means a finished download. The downloads dictionary is shared across threads:
 * Download adds a path, Fetch writes its fraction from the worker task, and Download removes it
 * when the task ends, while IsDownloading and the items' GetProgress read it on the main thread.
 * The chosen folders are kept in PlayerPrefs, with defaults under the persistent data path, and
 * changing one can move the existing files in a background task.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Fetches catalogue data and files. Requests and downloads run on worker tasks that coroutines on
/// this object wait for, so their results are handled on the main thread.
/// </summary>
public class DownloadManager : Singleton<DownloadManager> {
    /// <summary>
    /// Raised with the requested url after the items are stored and their previews fetched; a
    /// faulted request returns before raising it, so a listener waiting on that url stays
    /// subscribed.
    /// </summary>
    public static event Action<string> OnRequestedDataResolved;

    /// <summary>
    /// While on, each request and its outcome is logged.
    /// </summary>
    public static bool DebugDisplay;

    const string appDirectoryKey = "AppDirectory";
    const string cacheDirectoryKey = "CacheDirectory";

    /// <summary>
    /// The fraction done of each running download, by path.
    /// </summary>
    static readonly ConcurrentDictionary<string, float> downloads = new ConcurrentDictionary<string, float>();

    [Serializable]
    public class Catalogue {
        public List<BrowserItem> items = new List<BrowserItem>();
    }

    public static void RequestData(string url) {
        instance.StartCoroutine(Request(url));
    }

    /// <summary>
    /// Keeps the items received and lists them, fetches their previews, then resolves the url.
    /// </summary>
    static IEnumerator Request(string url) {
        if (DebugDisplay) {
            Debug.Log("Request " + url);
        }
        using (HttpClient client = new HttpClient()) {
            Task<string> task = client.GetStringAsync(url);
            // Polled once per frame so the coroutine resumes on the main thread, where Unity calls
            // are allowed.
            while (!task.IsCompleted) {
                yield return null;
            }
            if (task.IsFaulted) {
                Debug.LogWarning("Request failed: " + url + ": " + task.Exception.GetBaseException().Message);
                yield break;
            }
            List<BrowserItem> items = JsonUtility.FromJson<Catalogue>(task.Result).items;
            if (DebugDisplay) {
                Debug.Log("Received " + items.Count + " items for " + url);
            }
            BrowserItemManager.AddBrowserItems(items);
            // The listed ids are replaced by this response's ids, while the item store keeps every
            // item ever received.
            LayoutManager.SetBrowserItemIDs(items.ConvertAll(item => item.id));
            foreach (BrowserItem item in items) {
                foreach (DownloadableItem downloadableItem in item.downloadableItems) {
                    // Previews reporting 0 progress are fetched one after another; a path whose
                    // download is already running returns at once from Download's TryAdd check.
                    if (downloadableItem.IsPreview() && downloadableItem.GetProgress() == 0) {
                        yield return Download(downloadableItem, false);
                    }
                }
            }
        }
        if (OnRequestedDataResolved != null) {
            OnRequestedDataResolved(url);
        }
    }

    public static bool TryGetDownloadProgress(DownloadableItem item, out float progress) {
        return downloads.TryGetValue(item.GetPath(), out progress);
    }

    public static bool IsDownloading(DownloadableItem item) {
        return downloads.ContainsKey(item.GetPath());
    }

    /// <summary>
    /// Downloads the item to its path; a program is made executable. Nothing happens while the
    /// same path is already downloading.
    /// </summary>
    public static IEnumerator Download(DownloadableItem item, bool executable) {
        string path = item.GetPath();
        // TryAdd is the guard against a second download of the same path: only the caller that
        // inserts the entry goes on.
        if (!downloads.TryAdd(path, 0)) {
            yield break;
        }
        Task task = Fetch(item.url, path, executable);
        while (!task.IsCompleted) {
            yield return null;
        }
        float progress;
        // Removed on success and failure alike, so IsDownloading turns false once the task ends
        // either way.
        downloads.TryRemove(path, out progress);
        if (task.IsFaulted) {
            Debug.LogWarning("Download failed: " + item.url + ": " + task.Exception.GetBaseException().Message);
        }
    }

    static async Task Fetch(string url, string path, bool executable) {
        using (HttpClient client = new HttpClient())
        using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead)) {
            response.EnsureSuccessStatusCode();
            // Without a Content-Length the length is 0, so progress stays 0 until the file is
            // moved in, after which GetProgress reads 1.
            long length = response.Content.Headers.ContentLength ?? 0;
            // Writing to a side file means a broken download never leaves a file at path, which
            // GetProgress would count as done.
            string partPath = path + ".part";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream from = await response.Content.ReadAsStreamAsync())
            using (FileStream to = File.Create(partPath)) {
                byte[] buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await from.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                    await to.WriteAsync(buffer, 0, read);
                    done += read;
                    // Example: 40960 of 163840 bytes gives 0.25.
                    downloads[path] = length > 0 ? (float)done / length : 0;
                }
            }
            // Windows has no Unix mode bits; elsewhere the execute bits for user, group and others
            // are added before the move.
            if (executable && !OperatingSystem.IsWindows()) {
                File.SetUnixFileMode(partPath, File.GetUnixFileMode(partPath) | UnixFileMode.UserExecute | UnixFileMode.GroupExecute | UnixFileMode.OtherExecute);
            }
            // Overwrite is on, so a repeated download replaces the existing file.
            File.Move(partPath, path, true);
        }
    }

    public static string GetDefaultAppDirectoryPath() {
        return Path.Combine(Application.persistentDataPath, "Apps");
    }

    public static string GetDefaultCacheDirectoryPath() {
        return Path.Combine(Application.persistentDataPath, "Cache");
    }

    public static string GetAppDirectoryPath() {
        // The stored folder wins; the default is used only while none was stored.
        return PlayerPrefs.GetString(appDirectoryKey, GetDefaultAppDirectoryPath());
    }

    public static string GetCacheDirectoryPath() {
        return PlayerPrefs.GetString(cacheDirectoryKey, GetDefaultCacheDirectoryPath());
    }

    public static bool SetAppDirectory(string path, bool migrate) {
        return SetDirectory(appDirectoryKey, GetAppDirectoryPath(), path, migrate);
    }

    public static bool SetCacheDirectory(string path, bool migrate) {
        return SetDirectory(cacheDirectoryKey, GetCacheDirectoryPath(), path, migrate);
    }

    /// <summary>
    /// False for a path that can't be used as a folder. With migrate, the files of the old folder
    /// move to the new one under the Loading view.
    /// </summary>
    static bool SetDirectory(string key, string oldPath, string path, bool migrate) {
        try {
            // CreateDirectory succeeds on an existing folder, so this both checks the path and
            // prepares it.
            Directory.CreateDirectory(path);
        }
        catch (Exception e) {
            Debug.LogWarning("Not a folder: " + path + ": " + e.Message);
            return false;
        }
        // The new path is stored before any migration starts, so new downloads already target it.
        PlayerPrefs.SetString(key, path);
        PlayerPrefs.Save();
        // Comparing full paths stops a migration of a folder onto itself, as with a relative and
        // an absolute spelling of one place.
        if (migrate && Directory.Exists(oldPath) && Path.GetFullPath(oldPath) != Path.GetFullPath(path)) {
            instance.StartCoroutine(Migrate(oldPath, path));
        }
        return true;
    }

    static IEnumerator Migrate(string from, string to) {
        // The loading view is pushed on top and popped when the move ends, whether it failed or
        // not.
        ViewManager.PushView(ViewManager.ViewType.Loading, true);
        Task task = Task.Run(() => {
            // Only top-level files move; subfolders stay behind.
            foreach (string file in Directory.GetFiles(from)) {
                File.Move(file, Path.Combine(to, Path.GetFileName(file)), true);
            }
        });
        while (!task.IsCompleted) {
            yield return null;
        }
        if (task.IsFaulted) {
            Debug.LogWarning("Migration failed: " + task.Exception.GetBaseException().Message);
        }
        ViewManager.PopView();
    }

    public static void ClearCache() {
        if (!Directory.Exists(GetCacheDirectoryPath())) {
            return;
        }
        foreach (string file in Directory.GetFiles(GetCacheDirectoryPath())) {
            File.Delete(file);
        }
    }
}
