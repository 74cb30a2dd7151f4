using System;
using UnityEngine;

/// <summary>
/// Shares links to the social networks and the clipboard.
/// </summary>
public static class ShareManager {
    public enum SocialMediaType { Twitter, Facebook }

    public static void Share(SocialMediaType type, string link, string comment) {
        if (type == SocialMediaType.Twitter) {
            Application.OpenURL("https://twitter.com/intent/tweet?url=" + WWW.EscapeURL(link) + "&text=" + WWW.EscapeURL(comment));
        }
        else {
            Application.OpenURL("https://www.facebook.com/sharer/sharer.php?u=" + WWW.EscapeURL(link) + "&quote=" + WWW.EscapeURL(comment));
        }
    }

    public static void ShareClipboard(string text) {
        GUIUtility.systemCopyBuffer = text;
    }

    /// <summary>
    /// An absolute http or https address.
    /// </summary>
    public static bool IsValidURL(string url) {
        Uri uri;
        return Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
    }
}
