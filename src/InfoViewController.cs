/*
 * Drives the info page for the one browser item named by the static BrowserItemID. It fills a
 * shared CardBridge with the item's title, text, sharing, bookmark and action handlers, and keeps
 * button states in step with focus, running-process, internet and install status. Awake stamps the
 * view start time and Init builds the settings hint strings. Start then pushes those strings into
 * the UI and subscribes to LayoutManager and DeviceManager events, which OnDestroy removes. Paging
 * with the previous/next buttons or arrow keys swaps BrowserItemID and calls Refresh, and both
 * paging and closing log the time spent on the item as a content-viewed event.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InfoViewController : ViewController
{
    /// <summary>
    /// Static and shared by every instance: it must be set before the view is created, because
    /// Awake and Init read it straight away. LoadNewBrowserItem rewrites it when paging.
    /// </summary>
    public static string BrowserItemID = null;

    public CardBridge cardBridge;

    public GameObject resolutionDialogHintRootObject;
    public GameObject resolutionDialogSettingsContainerRootObject;
    public GameObject focusHintRootObject;

    public GameObject resolutionDialogSettingsWINHintRootObject;
    public GameObject resolutionDialogSettingsOSXHintRootObject;

    public GameObject controlContainer;
    public GameObject madeWithContainer;
    public Text madeWithText;
    public Button browserFileButton;
    public Button uninstallButton;
    public Button matchSettingButton;
    public Button createShortcutButton;
    public Image blurLayerImage;
    public Button backgroundButton;
    public FocusHintController focusHintController;
    public Text monitorText;
    public Text[] resolutionTexts;
    public Text[] graphicsTexts;
    public Toggle hideSettingsNextTimeToggle;
    public GameObject navigationBarRootObject;
    public Text[] buttonDescriptionTexts;
    public Button backButton;
    public Button previousButton;
    public Button nextButton;
    public Button overviewButton;

    private IEnumerator resolutionDialogCheckCoroutine;

    public Text titleText;
    public Text pageNumberText;

    private Color backgroundColorActive = new Color32(50, 50, 50, 192);
    private Color backgroundColorInactive = new Color32(0, 0, 0, 192);
    /// <summary>
    /// The three settings strings are built by Init and only copied into the Text components by
    /// UpdateSettingsUI, so Init has to run first or the texts stay empty.
    /// </summary>
    private string monitorString = string.Empty;
    private string resolutionString = string.Empty;
    private string graphicsString = string.Empty;

    /// <summary>
    /// Static, so the arrow-key throttle carries over when the view is destroyed and created again.
    /// </summary>
    private static float clickTimer = 0;

    void Awake() {
        float now = Time.realtimeSinceStartup;
        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);
        // The start time is only recorded for an item that exists, and an earlier start for the
        // same ID is overwritten rather than kept.
        if (browserItem != null) {
            if (LayoutManager.ContentViewBeginTimes.ContainsKey(BrowserItemID)) {
                LayoutManager.ContentViewBeginTimes[BrowserItemID] = now;
            }
            else {
                LayoutManager.ContentViewBeginTimes.Add(BrowserItemID, now);
            }
        }

        // Init runs here, before Start, so the settings strings are ready when Start writes them
        // out.
        Init();
    }

    void Init() {
        bool isFocus = true;

        // Single screen is always forced, so the Windows hint is always hidden and the OSX hint
        // always shown, whatever the orientation.
        bool isForceSinglescreen = true;
        // Orientation is read on every Init, so a Refresh after rotating rebuilds the strings in
        // the other layout.
        bool isOrientationPortrait = ViewManager.GetOrientation() == ViewManager.OrientationMode.Portrait;

        if (resolutionDialogSettingsWINHintRootObject != null) {
            resolutionDialogSettingsWINHintRootObject.SetActive(!isForceSinglescreen);
        }

        if (resolutionDialogSettingsOSXHintRootObject != null) {
            resolutionDialogSettingsOSXHintRootObject.SetActive(isForceSinglescreen);
        }

        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);
        // A missing item counts as single-screen, which selects Display 2 and the fixed screen
        // size below.
        bool multiscreen = browserItem != null && browserItem.multiscreen;

        // Portrait stacks each label over its value with no step numbers, while landscape prefixes
        // a bold step number and indents the value.
        if (isOrientationPortrait) {
            monitorString = "Select\nmonitor\n<b>Display " +
                (multiscreen ? "1" : "2") +
                "</b>";
            // With multiscreen the resolution reads Best Available; otherwise it is
            // DeviceManager's width and height, so a width of 2560 and height of 1600 gives "2560
            // x 1600".
            resolutionString = "Screen\nresolution\n<b>" + (multiscreen ? "Best Available" : DeviceManager.LGScreenWidth + " x " + DeviceManager.LGScreenHeight) + "</b>";
            // The fallback text carries its own closing and opening bold tags, so with the outer
            // tags both quality names come out bold and the "or" does not. A non-empty bestQuality
            // is used exactly as stored.
            graphicsString = "Graphics\nquality\n<b>" +
                     (browserItem != null && !string.IsNullOrEmpty(browserItem.bestQuality) ? browserItem.bestQuality : "Ultra</b> or <b>Fantastic") +
                     "</b>";
        }
        else {
            monitorString = "<b>1</b>    Select monitor\n      <b>Display " +
                (multiscreen ? "1" : "2") +
                "</b>";
            // isFocus is fixed to true in Init, so only the first choice of each step-number pair
            // is ever used.
            resolutionString = "<b>" + (isFocus ? "1" : "2") + "</b>    Screen resolution\n      <b>" +
                (multiscreen ? "Best Available" : DeviceManager.LGScreenWidth + " x " + DeviceManager.LGScreenHeight) + "</b>";
            graphicsString = "<b>" + (isFocus ? "2" : "3") + "</b>    Graphics quality\n      <b>" +
                     (browserItem != null && !string.IsNullOrEmpty(browserItem.bestQuality) ? browserItem.bestQuality : "Ultra</b> or <b>Fantastic") +
                     "</b>";
        }
    }

    /// <summary>
    /// Order matters: LayoutCard runs after UpdateFocusUI, so LayoutCard's disabling of the
    /// previous/next buttons at the ends of the list is the state left in place.
    /// </summary>
    void Start() {
        UpdateSettingsUI();
        UpdateFocusUI();
        UpdateUpdateUI(DeviceManager.GetIsInternetConnected());
        // These are static events, so the handlers stay attached until OnDestroy removes them.
        LayoutManager.OnFocusChanged += UpdateFocusUI;
        DeviceManager.OnInternetConnectionStatusChanged += UpdateUpdateUI;
        LayoutCard();
        UpdateUninstallUI();
    }

    /// <summary>
    /// Init is rerun because BrowserItemID may have changed since Awake. UpdateUninstallUI is not
    /// called directly because LayoutCard calls it, and the event subscriptions from Start are not
    /// repeated.
    /// </summary>
    public override void Refresh() {
        Init();
        UpdateSettingsUI();
        UpdateFocusUI();
        LayoutCard();
    }

    /// <summary>
    /// Holding an arrow key pages at most once per 0.2 seconds of frame time, because clickTimer
    /// resets on each step; at 60 frames a second that is roughly every 12 frames.
    /// </summary>
    void Update() {
        clickTimer += Time.deltaTime;
        if (clickTimer < 0.2f) {
            return;
        }

        if (Input.GetKey(KeyCode.LeftArrow) && previousButton != null) {
            clickTimer = 0;
            // Invoking onClick runs the listeners even on a non-interactable button. At the list
            // ends LayoutCard adds no listener, so nothing happens, and while a process runs
            // LoadNewBrowserItem rejects the move itself.
            previousButton.onClick.Invoke();
        }
        else if (Input.GetKey(KeyCode.RightArrow) && nextButton != null) {
            clickTimer = 0;
            nextButton.onClick.Invoke();
        }
    }

    void OnDestroy() {
        if (cardBridge != null) {
            cardBridge.OnActionStateChanged -= UpdateUninstallUI;
        }
        LayoutManager.OnFocusChanged -= UpdateFocusUI;
        DeviceManager.OnInternetConnectionStatusChanged -= UpdateUpdateUI;

        // ActiveID and ActiveDuration are set just around the LogEvent call and reset right after,
        // so they hold values only for this one event.
        if (!string.IsNullOrEmpty(BrowserItemID) && LayoutManager.ContentViewBeginTimes.ContainsKey(BrowserItemID)) {
            LayoutManager.ActiveID = BrowserItemID;
            LayoutManager.ActiveDuration = Time.realtimeSinceStartup - LayoutManager.ContentViewBeginTimes[BrowserItemID];
            AnalyticsManager.LogEvent(AnalyticsManager.AnalyticEvent.ContentViewed);
            LayoutManager.ActiveID = null;
            LayoutManager.ActiveDuration = 0;
        }

        // When KillAppOnInfoClose is set, the item's running process is killed as the page closes.
        if (LayoutManager.KillAppOnInfoClose) {
            LayoutManager.KillProcessById(BrowserItemID, true);
        }

        LayoutManager.Clear();
        LGRendererManager.ShowScreenSaver();
    }

    /// <summary>
    /// Rebuilds the whole card for the current BrowserItemID and can run many times through
    /// Refresh. For that reason every listener list is cleared before adding to it, or handlers
    /// would pile up and fire several times per click.
    /// </summary>
    void LayoutCard() {
        if (previousButton != null && nextButton != null) {
            previousButton.onClick.RemoveAllListeners();
            nextButton.onClick.RemoveAllListeners();
            // Neighbours are found by position: an item at index 3 links to indexes 2 and 4. When
            // a lookup gives null, that button is disabled and gets no listener.
            int index = LayoutManager.GetIndexByBrowserItemID(BrowserItemID);
            BrowserItem previousBrowserItem = LayoutManager.GetBrowserItemByIndex(index - 1);
            previousButton.interactable = (previousBrowserItem != null);
            if (previousBrowserItem != null) {
                // The neighbour's ID is copied into a local so each closure keeps the ID it was
                // built with.
                string browserItemID = previousBrowserItem.id;
                previousButton.onClick.AddListener(() => LoadNewBrowserItem(browserItemID));
            }

            BrowserItem nextBrowserItem = LayoutManager.GetBrowserItemByIndex(index + 1);
            nextButton.interactable = (nextBrowserItem != null);
            if (nextBrowserItem != null) {
                string browserItemID = nextBrowserItem.id;
                nextButton.onClick.AddListener(() => LoadNewBrowserItem(browserItemID));
            }
        }

        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);
        // With the item gone, the navigation wiring above still applies but the card is left as it
        // was.
        if (browserItem == null) {
            return;
        }

        DownloadableItem preview3DItem = browserItem.GetDownloadableItemByPlatformType("3D Preview");
        if (preview3DItem != null) {
            // The 3D preview is shown even when no cardBridge is assigned.
            LayoutManager.ShowPreview(preview3DItem.GetPath());
        }

        DownloadableItem primaryDownloadableItem = browserItem.GetPrimaryDownloadableItem();

        if (cardBridge != null) {
            // Removing before adding keeps exactly one subscription, however often LayoutCard
            // runs.
            cardBridge.OnActionStateChanged -= UpdateUninstallUI;
            cardBridge.OnActionStateChanged += UpdateUninstallUI;

            if (cardBridge.titleText != null) {
                cardBridge.titleText.text = browserItem.displayName;
            }

            if (titleText != null) {
                titleText.text = browserItem.displayName;
            }

            if (pageNumberText != null) {
                // The page number is one-based: index 0 of 12 items shows "1/12".
                string index = (LayoutManager.GetIndexByBrowserItemID(BrowserItemID) + 1).ToString();
                pageNumberText.text = index + "/" + LayoutManager.BrowserItemCount.ToString();
            }

            if (cardBridge.descriptionText) {
                cardBridge.descriptionText.text = browserItem.description;
            }

            if (cardBridge.creatorsText) {
                cardBridge.creatorsText.text = browserItem.creator;
            }

            if (cardBridge.compatibleContainter != null) {
                LayoutManager.UpdateCompatibleUI(cardBridge, BrowserItemID);
            }

            if (cardBridge.linkButton != null) {
                // The page address is built from the item's id, and clicking copies it to the
                // clipboard.
                string url = "http://showcase.example/app/" + browserItem.id + "/";
                cardBridge.linkButton.onClick.RemoveAllListeners();
                cardBridge.linkButton.onClick.AddListener(() => {
                    ShareManager.ShareClipboard(url);
                });
            }

            bool areShareButtonsActive = false;
            // Share buttons are wired only for a valid shareable link.
            if (ShareManager.IsValidURL(browserItem.shareableLink) && cardBridge.shareButtons.Length > 0) {
                areShareButtonsActive = true;
                string shareableLink = browserItem.shareableLink;
                string comment = browserItem.displayName;
                string shareID = browserItem.id;
                for (int i = 0; i < cardBridge.shareButtons.Length; ++i) {
                    // The button's position in shareButtons is cast to SocialMediaType, so the
                    // array order must match the enum order. Because type is declared inside the
                    // loop, each closure gets its own value.
                    ShareManager.SocialMediaType type = (ShareManager.SocialMediaType)i;
                    if (cardBridge.shareButtons[i] != null) {
                        cardBridge.shareButtons[i].onClick.RemoveAllListeners();
                        cardBridge.shareButtons[i].onClick.AddListener(() => ShareManager.Share(type, shareableLink, comment));
                        cardBridge.shareButtons[i].onClick.AddListener(() => AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Click));
                        cardBridge.shareButtons[i].onClick.AddListener(() => {
                            // ShareID is set only while the shared event is logged, then cleared.
                            LayoutManager.ShareID = shareID;
                            AnalyticsManager.LogEvent(AnalyticsManager.AnalyticEvent.ContentShared);
                            LayoutManager.ShareID = null;
                        });
                    }
                }
            }

            if (cardBridge.moreButtonObject) {
                // The more button is shown only when share handlers were actually wired.
                cardBridge.moreButtonObject.SetActive(areShareButtonsActive);
            }

            if (cardBridge.bookmarkButton != null) {
                cardBridge.bookmarkButton.onClick.RemoveAllListeners();
                cardBridge.bookmarkButton.onClick.AddListener(() => LayoutManager.instance.OnBookmark(BrowserItemID, false));
                cardBridge.bookmarkButton.onClick.AddListener(() => LayoutManager.UpdateBookmarkUI(BrowserItemID, cardBridge));
                LayoutManager.UpdateBookmarkUI(BrowserItemID, cardBridge);
            }

            UpdateUninstallUI();

            // The item's contentType picks the action button's role: image has no action, video
            // gets a static action, and program gets an interactive one. Any other value leaves
            // the action button as it was.
            if (browserItem.contentType == "image") {
                cardBridge.actionButton.onClick.RemoveAllListeners();
                cardBridge.SetActionState(CardBridge.ActionState.Static);
            }
            else if (browserItem.contentType == "video") {
                // Video listeners are added only when a primary downloadable exists, but the
                // static UI is updated either way.
                if (cardBridge.actionButton != null && primaryDownloadableItem != null) {
                    cardBridge.actionButton.onClick.RemoveAllListeners();
                    cardBridge.actionButton.onClick.AddListener(() => LayoutManager.instance.OnStaticAction(BrowserItemID));
                    cardBridge.actionButton.onClick.AddListener(() => LayoutManager.UpdateStaticUI(BrowserItemID, cardBridge));
                }
                LayoutManager.UpdateStaticUI(BrowserItemID, cardBridge);
            }
            else if (browserItem.contentType == "program") {
                if (cardBridge.actionButton != null) {
                    cardBridge.actionButton.onClick.RemoveAllListeners();
                    cardBridge.actionButton.onClick.AddListener(() => LayoutManager.instance.OnInteractiveAction(BrowserItemID, cardBridge));
                    // The listeners run in the order added, so the settings, interactive and
                    // bookmark refreshes all see the state after the action has been handled.
                    cardBridge.actionButton.onClick.AddListener(() => UpdateSettingsUI());
                    cardBridge.actionButton.onClick.AddListener(() => LayoutManager.UpdateInteractiveUI(BrowserItemID, cardBridge));
                    cardBridge.actionButton.onClick.AddListener(() => LayoutManager.UpdateBookmarkUI(BrowserItemID, cardBridge));
                }

                LayoutManager.UpdateBookmarkUI(BrowserItemID, cardBridge);
                LayoutManager.UpdateInteractiveUI(BrowserItemID, cardBridge);

                if (primaryDownloadableItem != null) {
                    float progress = primaryDownloadableItem.GetProgress();
                    // Only a download that is partly done is resumed in the progress display. A
                    // progress of 0.4 is picked up, while 0 (not started) and 1 (finished) are
                    // not.
                    if (progress > 0 && progress < 1) {
                        LayoutManager.AddDownloadingItem(primaryDownloadableItem, cardBridge);
                        cardBridge.StartActionProgressUpdate(primaryDownloadableItem);
                    }
                }
            }

            if (cardBridge.killAppButton != null) {
                cardBridge.killAppButton.onClick.RemoveAllListeners();
                cardBridge.killAppButton.onClick.AddListener(() => LayoutManager.KillProcessById(BrowserItemID, true));
                // After the kill, UpdateFocusUI re-enables the navigation that was locked while
                // the process ran.
                cardBridge.killAppButton.onClick.AddListener(() => UpdateFocusUI());
            }

            DownloadableItem preview2DItem = browserItem.GetDownloadableItemByPlatformType("2D Preview");
            if (preview2DItem != null) {
                cardBridge.SetPreview2D(LGRendererManager.GetImage(preview2DItem));
            }

            bool isNavigationBarActive = false;
            // In portrait the navigation bar shows when the item lists any tool types, and in any
            // orientation it shows when the item defines controls.
            if (madeWithContainer != null) {
                string types = browserItem.GetToolTypes();
                if (madeWithText) {
                    madeWithText.text = types;
                }
                madeWithContainer.SetActive(!string.IsNullOrEmpty(types));
                if (ViewManager.GetOrientation() == ViewManager.OrientationMode.Portrait) {
                    isNavigationBarActive = !string.IsNullOrEmpty(types);
                }
            }

            // Controls count as present when any one of the four labels is non-empty.
            bool isControlsActive = (browserItem.controls != null &&
                                     (!string.IsNullOrEmpty(browserItem.controls.SQUARE_LG_BTN) ||
                                      !string.IsNullOrEmpty(browserItem.controls.LEFT_LG_BTN) ||
                                      !string.IsNullOrEmpty(browserItem.controls.RIGHT_LG_BTN) ||
                                      !string.IsNullOrEmpty(browserItem.controls.CIRCLE_LG_BTN)));
            if (isControlsActive) {
                isNavigationBarActive = true;
                // Labels map to slots in fixed order: square, left, right, circle go to indexes 0
                // to 3. A shorter array simply leaves the later labels unset.
                if (buttonDescriptionTexts.Length > 0 && buttonDescriptionTexts[0] != null) {
                    buttonDescriptionTexts[0].text = browserItem.controls.SQUARE_LG_BTN;
                }
                if (buttonDescriptionTexts.Length > 1 && buttonDescriptionTexts[1] != null) {
                    buttonDescriptionTexts[1].text = browserItem.controls.LEFT_LG_BTN;
                }
                if (buttonDescriptionTexts.Length > 2 && buttonDescriptionTexts[2] != null) {
                    buttonDescriptionTexts[2].text = browserItem.controls.RIGHT_LG_BTN;
                }
                if (buttonDescriptionTexts.Length > 3 && buttonDescriptionTexts[3] != null) {
                    buttonDescriptionTexts[3].text = browserItem.controls.CIRCLE_LG_BTN;
                }
            }
            if (controlContainer != null) {
                controlContainer.SetActive(isControlsActive);
            }

            if (navigationBarRootObject != null) {
                navigationBarRootObject.SetActive(isNavigationBarActive);
            }
        }
    }

    /// <summary>
    /// Called with the current internet status at Start and again whenever that status changes.
    /// </summary>
    void UpdateUpdateUI(bool canUpdate) {
        if (cardBridge != null && cardBridge.updateButton != null) {
            cardBridge.updateButton.interactable = canUpdate;
        }
    }

    void UpdateUninstallUI() {
        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);
        DownloadableItem primaryDownloadableItem = null;
        if (browserItem != null) {
            primaryDownloadableItem = browserItem.GetPrimaryDownloadableItem();
        }
        // Only a finished install counts: a progress of exactly 1 enables these buttons, while
        // 0.99 leaves them disabled.
        bool isUninstallable = ((primaryDownloadableItem != null) && (primaryDownloadableItem.GetProgress() == 1));

        if (browserFileButton != null) {
            browserFileButton.interactable = isUninstallable;
        }

        if (uninstallButton != null) {
            uninstallButton.interactable = isUninstallable;
        }

        if (createShortcutButton != null) {
            createShortcutButton.gameObject.SetActive(true);

            createShortcutButton.interactable = isUninstallable;
            // File.Exists returns false for a null path, so a missing item keeps the current
            // label.
            string shortCutPath = browserItem != null ? GetShortCutPath(browserItem) : null;
            if (File.Exists(shortCutPath)) {
                // The label is only switched to the shortcut form here and never switched back.
                // OnUpdateAreaTouch and OnUninstallAreaTouch restore "Create shortcut".
                createShortcutButton.GetComponentInChildren<Text>().text = "Browser shortcut";
            }
        }
    }

    /// <summary>
    /// Runs at Start, on every focus change, on Refresh and after a kill. A running process locks
    /// the page: background, back and paging are disabled, and the layer is darkened.
    /// </summary>
    void UpdateFocusUI() {
        bool isFocus = LayoutManager.Focus;
        bool isProcessing = LayoutManager.ProcessIsRunning(BrowserItemID);

        if (resolutionDialogHintRootObject != null) {
            BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);
            // The resolution hint only appears for items whose tool types contain "Unity", and
            // only while their process runs.
            if (browserItem != null && browserItem.GetToolTypes().Contains("Unity")) {
                resolutionDialogHintRootObject.SetActive(isProcessing);
            }
            else {
                resolutionDialogHintRootObject.SetActive(false);
            }

            // The match-setting button is only managed when the resolution hint object is
            // assigned.
            if (matchSettingButton != null) {
                matchSettingButton.gameObject.SetActive(isProcessing);
            }
        }

        if (focusHintRootObject != null) {
            focusHintRootObject.SetActive(isProcessing);
        }

        if (blurLayerImage) {
            // The layer is blurred to size 5 when the view is unfocused and left sharp when
            // focused.
            blurLayerImage.material.SetFloat("_BlurSize", isFocus ? 0 : 5);
        }

        if (blurLayerImage) {
            blurLayerImage.material.SetFloat("_Lightness", isProcessing ? -0.75f : 0);
        }

        if (backgroundButton) {
            backgroundButton.interactable = !isProcessing;
        }

        if (focusHintController) {
            // The target focus is 1 when focused and -1 otherwise.
            focusHintController.SetTargetFocus(isFocus ? 1f : -1f);
        }

        if (cardBridge.killAppRootObject) {
            cardBridge.killAppRootObject.SetActive(false);
        }

        if (backButton) {
            backButton.interactable = !isProcessing;
        }

        if (nextButton) {
            nextButton.interactable = !isProcessing;
        }

        if (previousButton) {
            previousButton.interactable = !isProcessing;
        }
    }

    void UpdateSettingsUI() {
        // The hide flag is stored per item, so each item remembers whether its settings panel is
        // hidden. SetHide writes it and the toggle mirrors it.
        bool isHide = LayoutManager.GetHideInfoViewSettingsByID(BrowserItemID);

        if (resolutionDialogSettingsContainerRootObject != null) {
            resolutionDialogSettingsContainerRootObject.SetActive(!isHide);
        }

        if (monitorText != null) {
            monitorText.text = monitorString;
        }

        for (int i = 0; i < resolutionTexts.Length; ++i) {
            if (resolutionTexts[i] != null) {
                resolutionTexts[i].text = resolutionString;
            }
        }

        for (int i = 0; i < graphicsTexts.Length; ++i) {
            if (graphicsTexts[i] != null) {
                graphicsTexts[i].text = graphicsString;
            }
        }

        if (hideSettingsNextTimeToggle != null) {
            hideSettingsNextTimeToggle.isOn = isHide;
        }
    }

    /// <summary>
    /// The shortcut label is reset before LayoutManager handles the update.
    /// </summary>
    public void OnUpdateAreaTouch() {
        if (createShortcutButton != null) {
            createShortcutButton.GetComponentInChildren<Text>().text = "Create shortcut";
        }

        LayoutManager.OnUpdateAreaTouch(BrowserItemID, cardBridge);
    }

    public void OnLocalFileAreaTouch() {
        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);
        string path = browserItem.GetPrimaryDownloadableItem().GetPath();
        // The native file browser opens on the folder that holds the primary downloadable. The
        // click sound plays when it opens and the cancel sound when it does not.
        path = Utilities.GetParentInPath(path);
        if (Utilities.OpenNativeFileBrowser(path)) {
            AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Click);
        }
        else {
            AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Cancel);
        }
    }

    public void OnHideMatchSettingsAreaTouch() {
        if (resolutionDialogSettingsContainerRootObject == null) {
            return;
        }

        // The label is built from the state before toggling: with the hint visible, it becomes
        // "Show match setting" and the hint is hidden.
        matchSettingButton.GetComponentInChildren<Text>().text = (resolutionDialogHintRootObject.activeInHierarchy ? "Show" : "Hide") + " match setting";
        bool isActive = resolutionDialogHintRootObject.activeInHierarchy;
        resolutionDialogHintRootObject.SetActive(!isActive);
    }

    /// <summary>
    /// The shortcut is expected on the desktop, named after the file of the primary download. A
    /// path ending in Foo.app gives Desktop/Foo.app, and with no primary download the display name
    /// plus ".app" is used instead.
    /// </summary>
    public static string GetShortCutPath(BrowserItem browserItem) {
        string desktopPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
        if (browserItem.GetPrimaryDownloadableItem() == null) {
            return Path.Combine(desktopPath, browserItem.displayName + ".app");
        }

        string appPath = Path.GetFileName(browserItem.GetPrimaryDownloadableItem().GetPath());
        return Path.Combine(desktopPath, appPath);
    }

    /// <summary>
    /// Checks run in order: a missing item, then a missing local download, then an existing
    /// shortcut, which is revealed in the file browser rather than made again. Only after those is
    /// a new alias created.
    /// </summary>
    public void OnCreateShortcutAreaTouch() {
        AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Click);

        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);

        if (browserItem == null) {
            MessageManager.ShowMessage(MessageManager.MessageStyle.Negative, "The app is no longer available");
            return;
        }

        string appName = "<i>" + browserItem.displayName + "</i>";

        DownloadableItem localAppItem = browserItem.GetPrimaryDownloadableItem();
        if (localAppItem == null) {
            MessageManager.ShowMessage(MessageManager.MessageStyle.Negative, "Failed to find " + appName + " in local computer");
            return;
        }

        string shortCutPath = GetShortCutPath(browserItem);
        if (File.Exists(shortCutPath)) {
            Utilities.OpenNativeFileBrowser(shortCutPath, true);
            return;
        }

        bool success = AliasCreator.CreateAliasWithPath(localAppItem.GetPath());
        if (success) {
            // The label changes only when the alias was created.
            createShortcutButton.GetComponentInChildren<Text>().text = "Browser shortcut";
            MessageManager.ShowMessage(MessageManager.MessageStyle.Positive, "The Shortcut of " + appName + " has been created at your desktop!");
        }
        else {
            MessageManager.ShowMessage(MessageManager.MessageStyle.Negative, "The Shortcut of " + appName + " fails to be created");
        }
    }

    public void OnUninstallAreaTouch() {
        BrowserItem browserItem = BrowserItemManager.GetBrowserItemByID(BrowserItemID);
        if (browserItem == null) {
            return;
        }

        DownloadableItem primaryDownloadableItem = browserItem.GetPrimaryDownloadableItem();
        if (primaryDownloadableItem == null) {
            return;
        }

        // The files are deleted first, then the item leaves the update list and loses its new
        // flag.
        primaryDownloadableItem.Delete();

        CollectionManager.RemoveUpdateItem(browserItem.id);

        string appName = "<i>" + browserItem.displayName + "</i>";
        MessageManager.ShowMessage(MessageManager.MessageStyle.Neutral, appName + " is uninstalled!");
        browserItem.SetIsNew(false);

        if (createShortcutButton) {
            createShortcutButton.GetComponentInChildren<Text>().text = "Create shortcut";
        }

        // Every view is refreshed so the card and the lists show the item as no longer installed.
        ViewManager.Refresh(true);

        AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Click);
    }

    public void FocusOnContent() {
        LayoutManager.FocusOnProcess(BrowserItemID);
    }

    public void SetHide(bool hide) {
        LayoutManager.SetHideInfoViewSettingsByID(BrowserItemID, hide);
    }

    /// <summary>
    /// Paging is refused with the cancel sound while the current item's process runs.
    /// </summary>
    public void LoadNewBrowserItem(string id) {
        if (LayoutManager.ProcessIsRunning(BrowserItemID)) {
            AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Cancel);
            return;
        }

        AudioManager.PlaySoundEffect(AudioManager.SoundEffectType.Click);
        // The item paged away from is logged as viewed, as closing the page logs it, and the view
        // of the new item begins now.
        if (!string.IsNullOrEmpty(BrowserItemID) && LayoutManager.ContentViewBeginTimes.ContainsKey(BrowserItemID)) {
            LayoutManager.ActiveID = BrowserItemID;
            LayoutManager.ActiveDuration = Time.realtimeSinceStartup - LayoutManager.ContentViewBeginTimes[BrowserItemID];
            AnalyticsManager.LogEvent(AnalyticsManager.AnalyticEvent.ContentViewed);
            LayoutManager.ActiveID = null;
            LayoutManager.ActiveDuration = 0;
        }
        BrowserItemID = id;
        // The indexer adds the key or overwrites it, so the new item's view time starts now either
        // way.
        LayoutManager.ContentViewBeginTimes[id] = Time.realtimeSinceStartup;

        if (overviewButton != null) {
            // The overview button is invoked before Refresh, which returns the page to its
            // overview state for the new item.
            overviewButton.onClick.Invoke();
        }

        Refresh();
    }
}
