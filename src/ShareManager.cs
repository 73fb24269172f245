using System;
using UnityEngine;

/// <summary>
/// Hands a message to the phone's share sheet through a share: URL that the OS opens.
/// </summary>
public class ShareManager : Singleton<ShareManager>
{
    /// <summary>
    /// Subject and url go into the URL only when not empty; the chooser title only when the
    /// chooser is asked for.
    /// </summary>
    public void Share(string text, bool showChooser, string subject, string url, string chooserTitle)
    {
        string shareUrl = "share:?text=" + Uri.EscapeDataString(text) + Parameter("subject", subject) + Parameter("url", url);
        if (showChooser)
        {
            shareUrl += Parameter("chooser", chooserTitle);
        }
        Application.OpenURL(shareUrl);
    }

    private static string Parameter(string name, string value)
    {
        return string.IsNullOrEmpty(value) ? string.Empty : "&" + name + "=" + Uri.EscapeDataString(value);
    }
}
