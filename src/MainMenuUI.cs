/*
 * Switches the new-friend and new-instashot badges on or off each time the menu is enabled.
 */
using UnityEngine;

public class MainMenuUI : MonoBehaviour
{
    public GameObject instagramNotification;
    public GameObject newFriendNotification;

    void OnEnable()
    {
        newFriendNotification.gameObject.SetActive(MyFriendsManager.Instance.IsAnyFriendNew);
        instagramNotification.gameObject.SetActive(GameSettingsManager.Instance.IsAnyNewInstashot);
    }
}
