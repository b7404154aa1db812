/*
 * Adds to the shared end sequence. On level end it saves the POVAR friend if not yet unlocked, and
 * on game end it marks the last story as shown.
 */
using UnityEngine;
public class GameEndMainGame : GameEndManager {

    public GameObject sleepingChoo;
    public GameObject stayingChoo;

    public override void OnEnable()
    {
        base.OnEnable();
        LevelEndTrigger.OnLevelEnd += OnLevelFinish;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        LevelEndTrigger.OnLevelEnd -= OnLevelFinish;
    }

    private void Start () {
        // The staying Choo shows only when IsLevelPassed(5, 5) is true, and the sleeping one takes
        // the opposite state, so exactly one of them is active.
        stayingChoo.SetActive(LevelsController.Instance.IsLevelPassed(5, 5));
        sleepingChoo.SetActive(!stayingChoo.activeSelf);
    }

    private void OnLevelFinish()
    {
        // The unlock check keeps the friend from being saved a second time.
        if (!MyFriendsManager.Instance.IsFriendUnlocked(MyFriendsManager.FriendType.POVAR))
            MyFriendsManager.Instance.SaveNewFriend(MyFriendsManager.FriendType.POVAR);
    }

    public override void OnGameEnd()
    {
        base.OnGameEnd();
        GameSettingsManager.Instance.SetLastStoryIsShown();
    }
}
