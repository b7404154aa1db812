/*
 * Records which friend characters the player has, one PlayerPrefs int per FriendType name (such as
 * "RABBIT") plus a name + "_isNew" marker key for friends not yet seen. Saving a friend also
 * advances two game-service achievements, which the private constructor loads from the Ultimate
 * Mobile settings. SaveNewFriend and UnlockAllNPC only touch keys that already exist, and
 * LockAllNPC creates a key for every name, so friends can be saved only once their keys exist.
 */
using UnityEngine;
using System;

public class MyFriendsManager
{
	/// <summary>
	/// The member names, not their numbers, form the PlayerPrefs keys, so renaming a member
	/// detaches its saved state.
	/// </summary>
	public enum FriendType
	{
        NONE = -1,
		RABBIT = 0,
		RED_PANDA = 1,
		BOO = 2,
		CROC = 3,
		FOXY = 4,
        DEERS = 5,
        FILIN = 6,
        WOLFY = 7,
        HEDGEHOG = 8,
        KOALA = 9,
        BEAVER = 10,
        LAMA = 11,
        JERBOA = 12,
        SURIKAT = 13,
        SNAKE = 14,
        BAT = 15,
        MONSTER = 16,
        MOLE = 17,
        DRAGON = 18,
        MOUSE = 19,
        ENOT = 20,
        SQUIRREL = 21,
        SLOTH = 22,
        PAPU = 23,
        POVAR = 24
	}

    private static MyFriendsManager _instance;

    private UM_Achievement _toFriendlyAchievement;
    private UM_Achievement _friendlyAchievement;

    /// <summary>
    /// Private, so the only instance comes from Instance.
    /// </summary>
    private MyFriendsManager()
    {
        _toFriendlyAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.TO_FRIENDLY);
        _friendlyAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.FRIENDLY);
    }

    public static MyFriendsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new MyFriendsManager();
            }
            return _instance;
        }
    }

    public bool IsAnyFriendNew
    {
        get
        {
            return CheckFriendsNewState();
        }
    }

    public void SaveNewFriend(FriendType friendType)
	{
		string key = friendType.ToString();
		// A name with no key yet is ignored entirely, including the achievement update.
		if (PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.SetInt(key + "_isNew", 1);
			PlayerPrefs.Save();
            UpdateFriendlyAchievements();
        }
	}

    public bool IsFriendNew(FriendType friendType)
    {
        // Only the presence of the marker counts, not its value.
        return PlayerPrefs.HasKey(friendType.ToString() + "_isNew");
    }

    /// <summary>
    /// Does not call Save itself.
    /// </summary>
    public void DeleteFriendIsNewState(FriendType friendType)
    {
        PlayerPrefs.DeleteKey(friendType.ToString() + "_isNew");
    }

	public bool IsFriendUnlocked(FriendType friendType)
	{
		// A missing key reads as 0, so a friend with no key counts as locked.
		return PlayerPrefs.GetInt(friendType.ToString()) == 1;
	}

	public void LockAllNPC()
	{
        // Includes NONE, which gets a key like every other name.
        string[] keys = Enum.GetNames(typeof(FriendType));
        for (int i = 0; i < keys.Length; i++)
        {
            PlayerPrefs.SetInt(keys[i], 0);
            if (PlayerPrefs.HasKey(keys[i] + "_isNew"))
            {
                PlayerPrefs.DeleteKey(keys[i] + "_isNew");
            }
        }

        PlayerPrefs.Save();
    }

    private bool CheckFriendsNewState()
    {
        string[] keys = Enum.GetNames(typeof(FriendType));
        for (int i = 0; i < keys.Length; i++)
        {
            if (PlayerPrefs.HasKey(keys[i] + "_isNew"))
            {
                return true;
            }
        }

        return false;
    }

    public void UnlockAllNPC()
    {
        string[] keys = Enum.GetNames(typeof(FriendType));
        for (int i = 0; i < keys.Length; i++)
        {
            if (PlayerPrefs.HasKey(keys[i]))
            {
                PlayerPrefs.SetInt(keys[i], 1);
                PlayerPrefs.SetInt(keys[i] + "_isNew", 1);
            }
        }
        PlayerPrefs.Save();
    }

    private void UpdateFriendlyAchievements()
    {
        // Progress grows by one for each saved friend: 3 steps become 4. For the first friend the
        // sum is 1, so FRIENDLY is unlocked as well.
        int steps = UM_GameServiceManager.Instance.GetAchievementProgressInSteps(_toFriendlyAchievement);
        steps += 1;

        if (steps == 1)
        {
            UM_GameServiceManager.Instance.UnlockAchievement(_friendlyAchievement);
        }
        UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_toFriendlyAchievement, steps);
    }

}
