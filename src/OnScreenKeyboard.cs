using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The on-screen keyboard of a pro workstation. It stays open for its field until the field ends
/// its edit, then closes and hands the text over as the search term.
/// </summary>
public static class OnScreenKeyboard {
    static InputField field;

    public static bool GetActive() {
        return field != null;
    }

    public static void Show(InputField inputField) {
        inputField.Select();
        if (field != null) {
            return;
        }
        field = inputField;
        field.onEndEdit.AddListener(Close);
        Debug.Log("On-screen keyboard open for " + field.name);
    }

    static void Close(string text) {
        field.onEndEdit.RemoveListener(Close);
        field = null;
        Debug.Log("On-screen keyboard closed");
        MainCanvasBridge.EnterSearchTerm(text);
    }
}
