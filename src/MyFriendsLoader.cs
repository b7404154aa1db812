/*
 * Each time this friends screen is enabled, it shows a friend's friendNorm object only if
 * MyFriendsManager reports that friend type as unlocked. Its button handlers go back to the main
 * menu through the loading screen or pass instagramInfo to InstagramAndFriend for a screenshot.
 */
using UnityEngine;

public class MyFriendsLoader : MonoBehaviour
{
    public Friend[] friends;
    public GameObject loadingScreen;
    public PictureProperties instagramInfo;

    private void OnEnable()
    {
        UpdateLevelView();
    }

    private void UpdateLevelView()
    {
        for (int i = 0; i < friends.Length; i++)
        {
            friends[i].friendNorm.gameObject.SetActive(MyFriendsManager.Instance.IsFriendUnlocked(friends[i].friendType));
        }
    }

    public void BackToMainMenu()
    {
        // The level name is set before the screen is activated, so LoadingScreen already has it
        // when it starts.
        loadingScreen.GetComponent<LoadingScreen>().levelName = "MainMenu";
        loadingScreen.SetActive(true);
    }

    public void TakeScreenshot()
    {
        InstagramAndFriend.Instance.TakeScreenshot(instagramInfo);
    }
}
