using System;
using System.IO;

/// <summary>
/// One file of a catalogue item: a preview, kept in the cache folder, or the item itself, kept in
/// the app folder, under the url's file name.
/// </summary>
[Serializable]
public class DownloadableItem {
    public string platformType;
    public string url;

    public bool IsPreview() {
        return platformType == "2D Preview" || platformType == "3D Preview";
    }

    public string GetPath() {
        string directory = IsPreview() ? DownloadManager.GetCacheDirectoryPath() : DownloadManager.GetAppDirectoryPath();
        return Path.Combine(directory, Path.GetFileName(new Uri(url).AbsolutePath));
    }

    /// <summary>
    /// The fraction done while it downloads, 1 when the file is there, else 0.
    /// </summary>
    public float GetProgress() {
        float progress;
        if (DownloadManager.TryGetDownloadProgress(this, out progress)) {
            return progress;
        }
        return File.Exists(GetPath()) ? 1 : 0;
    }

    public void Delete() {
        File.Delete(GetPath());
    }
}
