/*
 * Holds one screenshot entry's image and labels and offers three actions on it: announcing its
 * RectTransform for zoom through the static OnPhotoSelected event, saving its texture to the
 * gallery through UM_Camera, and sharing it with its name as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotProperties : MonoBehaviour {

    public RawImage image;
    public Text screenshotName;
    public Text screenshotDescription;

    public static event Callback<RectTransform> OnPhotoSelected;

    public void SelectImageForZoom() {
        if (OnPhotoSelected != null) {
            OnPhotoSelected(image.rectTransform);
        }
    }

    public void SavePhotoToGallary() {
        // OnImageSaved removes this handler on its first result, so the subscription lasts one
        // save.
        UM_Camera.Instance.OnImageSaved += OnImageSaved;
        UM_Camera.Instance.SaveImageToGalalry((Texture2D) image.texture);
    }

    public void ShareImage() {
        ShareManager.ShareMedia(screenshotName.text, (Texture2D) image.texture);
    }

    private void OnImageSaved(UM_ImageSaveResult result) {
        UM_Camera.Instance.OnImageSaved -= OnImageSaved;
        if (result.IsSucceeded) {
            new MobileNativeMessage("Succeded!", "Your photo successfuly saved =)");
        } else if (result.IsFailed) {
            new MobileNativeMessage("Failed!", "Failed to save photo to gallery =(");
        }
    }
}
