using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Shows photos and new friends in the picture panel. A photo of the screen is saved to
/// persistentDataPath as &lt;pictureOrFriendName&gt;.png, the feed that InstagramUI reads.
/// </summary>
public class InstagramAndFriend : MonoBehaviour
{
    public static InstagramAndFriend Instance { get; private set; }

    public PictureInfoUI instagramInfo;

    private void Awake()
    {
        Instance = this;
    }

    public void TakeScreenshot(PictureProperties properties)
    {
        // No properties means the Blob has left the photo spot: there is nothing to name it by.
        if (properties == null)
            return;

        StartCoroutine(Screenshot(properties));
    }

    public void ShowNewFriend(PictureProperties properties, MyFriendsManager.FriendType friendType)
    {
        ShowPicture(properties.friendSprite, properties);
    }

    /// <summary>
    /// Invoked by name from GameMenuBehaviour once the hide animation has run.
    /// </summary>
    public void DisableObjects()
    {
        instagramInfo.gameObject.SetActive(false);
    }

    private IEnumerator Screenshot(PictureProperties properties)
    {
        // Read once the frame is drawn.
        yield return new WaitForEndOfFrame();

        Texture2D photo = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        photo.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        photo.Apply();

        ShowPicture(Sprite.Create(photo, new Rect(0f, 0f, photo.width, photo.height), new Vector2(0.5f, 0.5f)), properties);

        string path = Application.persistentDataPath + "/" + properties.pictureOrFriendName + ".png";
        bool isNewPhoto = !File.Exists(path);
        File.WriteAllBytes(path, photo.EncodeToPNG());

        GameSettingsManager.Instance.NewInstashot(true);
        // A retaken photo replaces its file in the feed, so only new ones count.
        if (isNewPhoto)
            UpdatePhotographerAchievements();
    }

    private void ShowPicture(Sprite sprite, PictureProperties properties)
    {
        instagramInfo.pictureSprite.sprite = sprite;
        instagramInfo.pictureCaption.text = LocalizationManager.Instance.LocalizedText(properties.pictureCaption).ToUpper();
        instagramInfo.pictureDescription.text = LocalizationManager.Instance.LocalizedText(properties.pictureDescription);
        instagramInfo.gameObject.SetActive(true);
    }

    /// <summary>
    /// The running count is the Pro tier's progress; each tier unlocks on reaching its Steps and
    /// below that takes the count as progress.
    /// </summary>
    private void UpdatePhotographerAchievements()
    {
        UM_Achievement[] tiers = {
            UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.PHOTOGRAPHER_JUNIOR),
            UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.PHOTOGRAPHER_SENIOR),
            UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.PHOTOGRAPHER_PRO)
        };
        int photos = UM_GameServiceManager.Instance.GetAchievementProgressInSteps(tiers[2]) + 1;

        for (int i = 0; i < tiers.Length; i++)
        {
            if (photos == tiers[i].Steps)
                UM_GameServiceManager.Instance.UnlockAchievement(tiers[i]);
            else if (photos < tiers[i].Steps)
                UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(tiers[i], photos);
        }
    }
}
