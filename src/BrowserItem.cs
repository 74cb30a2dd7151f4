using System;
using System.Collections.Generic;

/// <summary>
/// A catalogue item as the catalogue serves it.
/// </summary>
[Serializable]
public class BrowserItem {
    public string id;
    public string displayName;
    public string description;
    public string creator;
    public string contentType;
    public bool multiscreen;
    public string bestQuality;
    public string shareableLink;
    public Controls controls;
    public List<string> toolTypes = new List<string>();
    public List<DownloadableItem> downloadableItems = new List<DownloadableItem>();
    public bool isNew;

    /// <summary>
    /// What the display's buttons do in a program; an empty entry has no hint.
    /// </summary>
    [Serializable]
    public class Controls {
        public string SQUARE_LG_BTN;
        public string LEFT_LG_BTN;
        public string RIGHT_LG_BTN;
        public string CIRCLE_LG_BTN;
    }

    public DownloadableItem GetDownloadableItemByPlatformType(string type) {
        return downloadableItems.Find(item => item.platformType == type);
    }

    /// <summary>
    /// The first download that is not a preview; null for an item with previews alone.
    /// </summary>
    public DownloadableItem GetPrimaryDownloadableItem() {
        return downloadableItems.Find(item => !item.IsPreview());
    }

    public string GetToolTypes() {
        return string.Join(", ", toolTypes);
    }

    public void SetIsNew(bool isNew) {
        this.isNew = isNew;
    }
}
