using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a message in the main canvas, coloured by its style.
/// </summary>
public class MessageManager : Singleton<MessageManager> {
    public enum MessageStyle { Positive, Negative, Neutral }

    public Text messageText;

    public static void ShowMessage(MessageStyle style, string text) {
        instance.messageText.text = text;
        instance.messageText.color = style == MessageStyle.Positive ? Color.green : style == MessageStyle.Negative ? Color.red : Color.white;
    }
}
