using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item's card: its texts, preview and buttons, and the state of its action button.
/// </summary>
public class CardBridge : MonoBehaviour {
    public enum ActionState { Static, Download, Downloading, Launch, Running }

    public Text titleText;
    public Text descriptionText;
    public Text creatorsText;
    public RawImage previewImage;
    public GameObject compatibleContainter;
    public GameObject moreButtonObject;
    public GameObject killAppRootObject;
    public Button actionButton;
    public Button linkButton;
    public Button bookmarkButton;
    public Button killAppButton;
    public Button updateButton;
    public Button[] shareButtons;

    public event Action OnActionStateChanged;

    /// <summary>
    /// Labels the action button; a static item's button has no label.
    /// </summary>
    public void SetActionState(ActionState state) {
        SetActionLabel(state == ActionState.Static ? string.Empty : state.ToString());
        RaiseActionStateChanged();
    }

    void SetActionLabel(string label) {
        actionButton.GetComponentInChildren<Text>().text = label;
    }

    void RaiseActionStateChanged() {
        if (OnActionStateChanged != null) {
            OnActionStateChanged();
        }
    }

    /// <summary>
    /// Shows the download's percentage on the action button until it ends.
    /// </summary>
    public void StartActionProgressUpdate(DownloadableItem item) {
        StartCoroutine(UpdateActionProgress(item));
    }

    IEnumerator UpdateActionProgress(DownloadableItem item) {
        while (DownloadManager.IsDownloading(item)) {
            SetActionLabel((int)(item.GetProgress() * 100) + "%");
            yield return null;
        }
        RaiseActionStateChanged();
    }

    public void SetPreview2D(Texture2D texture) {
        previewImage.texture = texture;
    }
}
