/*
 * Builds a share text from a localized title, the message in upper case, a line break and a
 * localized description, then shares it with the texture.
 */
using System;

public class ShareManager
{
    private static string shareDescription = string.Empty;
    public static void ShareMedia(string message, UnityEngine.Texture2D texture)
    {
        shareDescription = string.Format("{0} {1}{2}{3}", LocalizationManager.Instance.LocalizedText("share_title"),
            message.ToUpper(), System.Environment.NewLine, LocalizationManager.Instance.LocalizedText("share_description_android"));
        UM_ShareUtility.ShareMedia("New Photo", shareDescription, texture);
    }
}
