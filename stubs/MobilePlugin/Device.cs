// Stand-in for Stan's Assets' mobile plugin device calls (gallery, share sheet, alerts, store pages): plain, prints what the phone would show.
using System;
using System.IO;
using SA.Common.Pattern;
using UnityEngine;

public class UM_ImageSaveResult
{
    public readonly bool IsSucceeded;
    public UM_ImageSaveResult(bool succeeded) { IsSucceeded = succeeded; }
    public bool IsFailed { get { return !IsSucceeded; } }
}

/// <summary>The phone's photo gallery: a folder below persistentDataPath.</summary>
public class UM_Camera : Singleton<UM_Camera>
{
    public event Action<UM_ImageSaveResult> OnImageSaved;

    /// <summary>persistentDataPath/Gallery (host hook).</summary>
    public static string GalleryPath { get { return System.IO.Path.Combine(Application.persistentDataPath, "Gallery"); } }

    /// <summary>Writes the texture as Gallery/Photo_n.png and raises OnImageSaved; fails on a missing texture or a write error.</summary>
    public void SaveImageToGalalry(Texture2D texture)
    {
        UM_ImageSaveResult result;
        try
        {
            Directory.CreateDirectory(GalleryPath);
            string path = System.IO.Path.Combine(GalleryPath, "Photo_" + (Directory.GetFiles(GalleryPath).Length + 1) + ".png");
            File.WriteAllBytes(path, texture.EncodeToPNG());
            result = new UM_ImageSaveResult(true);
        }
        catch (Exception e)
        {
            Debug.Log("[Gallery] Save failed: " + e.Message);
            result = new UM_ImageSaveResult(false);
        }
        if (OnImageSaved != null) OnImageSaved(result);
    }
}

public static class UM_ShareUtility
{
    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        Debug.Log("[Share] " + caption + ": " + message + (texture != null ? " [image " + texture.width + "x" + texture.height + "]" : ""));
    }
}

/// <summary>A native alert with one OK button.</summary>
public class MobileNativeMessage
{
    public MobileNativeMessage(string title, string message) { Debug.Log("[Alert] " + title + ": " + message); }
}

public static class AndroidNativeUtility
{
    public static void RedirectToGooglePlayRatingPage(string url) { Debug.Log("[Open] Google Play rating page: " + url); }
}

public static class IOSNativeUtility
{
    public static void RedirectToAppStoreRatingPage() { Debug.Log("[Open] App Store rating page"); }
}
