/*
 * Connects the catalogue data to the UI and to launched programs. SetBrowserItemIDs fixes the
 * order in which LayoutBrowserItems draws cards and index lookups resolve. A card's action either
 * plays a file on the display through OnStaticAction or downloads and launches a program through
 * OnInteractiveAction, and a finished download updates the card registered for its url in
 * downloadingCards. Launched processes are kept by item id, and launching, focusing, killing and
 * Update's exit check all change the shared Focus flag through SetFocus, which raises
 * OnFocusChanged. Per-item settings are id lists kept through CollectionManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

/// <summary>
/// Lays out the catalogue: the items listed, their cards and pages, and the pages' actions:
/// downloads, launched programs and what the display shows.
/// </summary>
public class LayoutManager : Singleton<LayoutManager> {
    public static Dictionary<string, float> ContentViewBeginTimes = new Dictionary<string, float>();
    public static string ActiveID;
    public static float ActiveDuration;
    public static string ShareID;

    /// <summary>
    /// True while the library, not a launched item, has the focus.
    /// </summary>
    public static bool Focus = true;
    public static event Action OnFocusChanged;

    const string hideInfoViewSettingsKey = "HideInfoViewSettings";
    const string killAppOnInfoCloseKey = "KillAppOnInfoClose";

    /// <summary>
    /// Order of the cards and of index lookups; replaced as a whole by each catalogue response.
    /// </summary>
    static List<string> browserItemIDs = new List<string>();
    static int numPages;
    static ViewManager.ViewType activeNavigationBarItem;

    /// <summary>
    /// The card to update when each download ends, by url.
    /// </summary>
    static readonly Dictionary<string, CardBridge> downloadingCards = new Dictionary<string, CardBridge>();
    /// <summary>
    /// Launched processes by item id; an entry stays until Update sees it exit or KillProcessById
    /// removes it.
    /// </summary>
    static readonly Dictionary<string, Process> processes = new Dictionary<string, Process>();

    public static int BrowserItemCount {
        get { return browserItemIDs.Count; }
    }

    public static bool KillAppOnInfoClose {
        get { return PlayerPrefs.GetInt(killAppOnInfoCloseKey) == 1; }
    }

    public static void SetKillAppOnInfoClose(bool kill) {
        PlayerPrefs.SetInt(killAppOnInfoCloseKey, kill ? 1 : 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Null clears the list.
    /// </summary>
    public static void SetBrowserItemIDs(List<string> ids) {
        browserItemIDs = ids ?? new List<string>();
    }

    public static int GetIndexByBrowserItemID(string id) {
        return browserItemIDs.IndexOf(id);
    }

    public static BrowserItem GetBrowserItemByIndex(int index) {
        // Out-of-range indices, including -1 from an unknown id in GetIndexByBrowserItemID, give
        // null rather than throwing.
        return index >= 0 && index < browserItemIDs.Count ? BrowserItemManager.GetBrowserItemByID(browserItemIDs[index]) : null;
    }

    public static void SetNumPages(int pages) {
        numPages = pages;
    }

    public static void SetActiveNavigationBarItem(ViewManager.ViewType type) {
        activeNavigationBarItem = type;
    }

    /// <summary>
    /// Replaces gridRoot's children with one card per item; a card's button opens its page.
    /// </summary>
    public static void LayoutBrowserItems(Transform gridRoot) {
        if (gridRoot == null) {
            return;
        }
        // Destroy only removes objects at the end of the frame, so for the rest of this frame
        // gridRoot still counts the old children alongside the new cards.
        for (int i = gridRoot.childCount - 1; i >= 0; --i) {
            Destroy(gridRoot.GetChild(i).gameObject);
        }
        foreach (string id in browserItemIDs) {
            CardBridge card = ViewManager.AddChild<CardBridge>(gridRoot, id);
            card.titleText = ViewManager.AddChild<Text>(card.transform, "titleText");
            card.titleText.text = BrowserItemManager.GetBrowserItemByID(id).displayName;
            // The lambda captures this iteration's id, so each card opens its own item.
            card.gameObject.AddComponent<Button>().onClick.AddListener(() => OpenInfoView(id));
        }
    }

    public static void OpenInfoView(string id) {
        // An open page is popped first, so opening another item replaces it instead of stacking
        // pages.
        if (ViewManager.GetCurrentView() == ViewManager.ViewType.Info) {
            ViewManager.PopView();
        }
        InfoViewController.BrowserItemID = id;
        ViewManager.PushView(ViewManager.ViewType.Info);
    }

    /// <summary>
    /// Moves the header out of the scrolling view, under the main canvas.
    /// </summary>
    public static void AddFixedHeader(Transform header) {
        header.SetParent(MainCanvasBridge.instance.transform);
    }

    public static void ShowOverlayView(ViewManager.ViewType type) {
        ViewManager.PushView(type, true);
    }

    public static void ShowPreview(string path) {
        LGRendererManager.Show(path);
    }

    public static void UpdateCompatibleUI(CardBridge card, string id) {
        // The compatible marker shows only when the item has a download other than a preview.
        card.compatibleContainter.SetActive(GetPrimaryDownloadableItem(id) != null);
    }

    public void OnBookmark(string id, bool refresh) {
        CollectionManager.ToggleBookmark(id);
        if (refresh) {
            ViewManager.Refresh(true);
        }
    }

    public static void UpdateBookmarkUI(string id, CardBridge card) {
        card.bookmarkButton.GetComponentInChildren<Text>().text = CollectionManager.IsBookmarked(id) ? "Bookmarked" : "Bookmark";
    }

    public static bool GetHideInfoViewSettingsByID(string id) {
        return CollectionManager.LoadList(hideInfoViewSettingsKey).Contains(id);
    }

    public static void SetHideInfoViewSettingsByID(string id, bool hide) {
        ListWrapper ids = CollectionManager.LoadList(hideInfoViewSettingsKey);
        // Removing first keeps the id from being listed twice when hide is set again.
        ids.Remove(id);
        if (hide) {
            ids.Add(id);
        }
        CollectionManager.StoreList(hideInfoViewSettingsKey, ids);
    }

    /// <summary>
    /// Forgets the cards of the closing page.
    /// </summary>
    public static void Clear() {
        downloadingCards.Clear();
    }

    public static void AddDownloadingItem(DownloadableItem item, CardBridge card) {
        // One card per url; a later card for the same url replaces the earlier one.
        downloadingCards[item.url] = card;
    }

    static DownloadableItem GetPrimaryDownloadableItem(string id) {
        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(id);
        return browserItem == null ? null : browserItem.GetPrimaryDownloadableItem();
    }

    /// <summary>
    /// Downloads the item, then updates the card that waits for it.
    /// </summary>
    IEnumerator DownloadItem(string id, DownloadableItem item, bool executable) {
        yield return DownloadManager.Download(item, executable);
        CardBridge card;
        // Still downloading means this call lost Download's TryAdd check to another running
        // download, whose own DownloadItem will update the card; with no card waiting there is
        // nothing to update.
        if (DownloadManager.IsDownloading(item) || !downloadingCards.TryGetValue(item.url, out card)) {
            yield break;
        }
        downloadingCards.Remove(item.url);
        // Unity's overloaded bool check catches a card destroyed while the download ran.
        if (!card) {
            yield break;
        }
        // Videos show Launch once stored; programs show Running while their process lives.
        if (BrowserItemManager.GetBrowserItemByID(id).contentType == "video") {
            UpdateStaticUI(id, card);
        }
        else {
            UpdateInteractiveUI(id, card);
        }
    }

    /// <summary>
    /// A video: downloads it, then plays it on the display.
    /// </summary>
    public void OnStaticAction(string id) {
        StartCoroutine(Play(id, GetPrimaryDownloadableItem(id)));
    }

    IEnumerator Play(string id, DownloadableItem item) {
        // Below 1 the file is fetched first; if a download of the path is already running,
        // Download returns at once and the file is not shown on this call.
        if (item.GetProgress() < 1) {
            yield return DownloadItem(id, item, false);
        }
        // Rechecked after the download, so a failed one shows nothing.
        if (item.GetProgress() == 1) {
            LGRendererManager.Show(item.GetPath());
        }
    }

    public static void UpdateStaticUI(string id, CardBridge card) {
        UpdateActionUI(id, card, CardBridge.ActionState.Launch);
    }

    public static void UpdateInteractiveUI(string id, CardBridge card) {
        UpdateActionUI(id, card, ProcessIsRunning(id) ? CardBridge.ActionState.Running : CardBridge.ActionState.Launch);
    }

    static void UpdateActionUI(string id, CardBridge card, CardBridge.ActionState installedState) {
        DownloadableItem item = GetPrimaryDownloadableItem(id);
        if (item == null) {
            return;
        }
        // A running download registers this card so that DownloadItem updates it when the download
        // ends.
        if (DownloadManager.IsDownloading(item)) {
            AddDownloadingItem(item, card);
            card.SetActionState(CardBridge.ActionState.Downloading);
        }
        else {
            // Example: no file gives 0 and Download; a finished file gives 1 and installedState.
            card.SetActionState(item.GetProgress() == 1 ? installedState : CardBridge.ActionState.Download);
        }
    }

    /// <summary>
    /// A program: focuses it while it runs, else launches it once downloaded, else downloads it.
    /// </summary>
    public void OnInteractiveAction(string id, CardBridge card) {
        // The id is expected to have a primary download, which the download and launch branches
        // rely on.
        DownloadableItem item = GetPrimaryDownloadableItem(id);
        if (ProcessIsRunning(id)) {
            FocusOnProcess(id);
        }
        else if (DownloadManager.IsDownloading(item)) {
            // A touch while downloading neither restarts the download nor adds another progress
            // coroutine.
            return;
        }
        else if (item.GetProgress() == 1) {
            Launch(id, item.GetPath());
        }
        else {
            StartCoroutine(DownloadItem(id, item, true));
            // The card's coroutine polls IsDownloading each frame and relabels the button until
            // the download ends.
            card.StartActionProgressUpdate(item);
        }
    }

    /// <summary>
    /// Downloads the program again and drops its pending-update mark.
    /// </summary>
    public static void OnUpdateAreaTouch(string id, CardBridge card) {
        DownloadableItem item = GetPrimaryDownloadableItem(id);
        if (item == null || DownloadManager.IsDownloading(item)) {
            return;
        }
        // The mark is dropped before downloading, so a failed download leaves no pending update
        // listed.
        CollectionManager.RemoveUpdateItem(id);
        instance.StartCoroutine(instance.DownloadItem(id, item, true));
        card.StartActionProgressUpdate(item);
        UpdateInteractiveUI(id, card);
    }

    static void Launch(string id, string path) {
        try {
            processes[id] = Process.Start(path);
        }
        catch (Exception e) {
            Debug.LogWarning("Failed to launch " + path + ": " + e.Message);
            return;
        }
        Debug.Log("Launched " + id);
        // The library gives up the focus only after a successful start.
        SetFocus(false);
    }

    static void SetFocus(bool focus) {
        Focus = focus;
        if (OnFocusChanged != null) {
            OnFocusChanged();
        }
    }

    public static bool ProcessIsRunning(string id) {
        Process process;
        // False for a null id, an id never launched or already removed, or a process that has
        // exited.
        return id != null && processes.TryGetValue(id, out process) && !process.HasExited;
    }

    /// <summary>
    /// Hands the focus to the running item. Its window is the system's to raise; here the library
    /// only lets go of the focus.
    /// </summary>
    public static void FocusOnProcess(string id) {
        if (ProcessIsRunning(id)) {
            Debug.Log("Focus on " + id);
            SetFocus(false);
        }
    }

    public static void KillProcessById(string id, bool refocus) {
        Process process;
        if (id == null || !processes.TryGetValue(id, out process)) {
            return;
        }
        processes.Remove(id);
        if (!process.HasExited) {
            // Kill(true) ends the whole process tree, not only the started process.
            process.Kill(true);
        }
        Debug.Log("Stopped " + id);
        // Focus only turns on when asked or already on, so a kill never takes the focus from the
        // library; OnFocusChanged is raised either way.
        SetFocus(Focus || refocus);
    }

    /// <summary>
    /// A launched item that exits by itself gives the focus back.
    /// </summary>
    void Update() {
        // Iterates a copy, since removing from processes while enumerating it would throw.
        foreach (KeyValuePair<string, Process> pair in new List<KeyValuePair<string, Process>>(processes)) {
            if (pair.Value.HasExited) {
                processes.Remove(pair.Key);
                Debug.Log(pair.Key + " exited");
                // Raised once per exited process, so two exits in one frame raise OnFocusChanged
                // twice.
                SetFocus(true);
            }
        }
    }
}
