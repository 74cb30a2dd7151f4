/*
 * Holds every catalogue item received, keyed by id, for lookups from the layout, the cards and the
 * display.
 */
using System.Collections.Generic;

/// <summary>
/// The catalogue items received so far, by id.
/// </summary>
public static class BrowserItemManager {
    static readonly Dictionary<string, BrowserItem> browserItems = new Dictionary<string, BrowserItem>();

    public static BrowserItem GetBrowserItemByID(string id) {
        BrowserItem browserItem;
        return id != null && browserItems.TryGetValue(id, out browserItem) ? browserItem : null;
    }

    public static void AddBrowserItems(IEnumerable<BrowserItem> items) {
        foreach (BrowserItem item in items) {
            // Indexer assignment, so a repeated id replaces the earlier item rather than throwing.
            browserItems[item.id] = item;
        }
    }
}
