/*
 * Keeps id lists as JSON strings in PlayerPrefs; each call loads the list afresh and each change
 * writes it straight back.
 */
using UnityEngine;

/// <summary>
/// The bookmarked items and the items with a pending update, each a list kept in PlayerPrefs.
/// </summary>
public static class CollectionManager {
    const string bookmarksKey = "Bookmarks";
    const string updateItemsKey = "UpdateItems";

    public static ListWrapper LoadList(string key) {
        // A missing key is parsed from an empty JSON object, so a list that was never stored loads
        // with no stored entries.
        return JsonUtility.FromJson<ListWrapper>(PlayerPrefs.GetString(key, "{}"));
    }

    public static void StoreList(string key, ListWrapper list) {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(list));
        PlayerPrefs.Save();
    }

    public static bool IsBookmarked(string id) {
        return LoadList(bookmarksKey).Contains(id);
    }

    public static void ToggleBookmark(string id) {
        ListWrapper bookmarks = LoadList(bookmarksKey);
        // Remove's result decides the toggle: when it removes nothing, the id is added.
        if (!bookmarks.Remove(id)) {
            bookmarks.Add(id);
        }
        StoreList(bookmarksKey, bookmarks);
    }

    public static void RemoveUpdateItem(string id) {
        ListWrapper updateItems = LoadList(updateItemsKey);
        // Writes only when something was removed.
        if (updateItems.Remove(id)) {
            StoreList(updateItemsKey, updateItems);
        }
    }
}
