using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main canvas: holds the views and the search field, whose terms it raises to the views.
/// </summary>
public class MainCanvasBridge : Singleton<MainCanvasBridge> {
    public static event Action<string> OnSearchTermEntered;

    public InputField searchInputField;

    protected override void Awake() {
        base.Awake();
        searchInputField.onEndEdit.AddListener(EnterSearchTerm);
    }

    /// <summary>
    /// Raised when the search field ends an edit, and by the on-screen keyboard.
    /// </summary>
    public static void EnterSearchTerm(string term) {
        if (OnSearchTermEntered != null) {
            OnSearchTermEntered(term);
        }
    }
}
