/*
 * Keeps per-level progress in PlayerPrefs: "Level{chapter}:{level}" holds the unlock flag, and the
 * same key with "stars" or "duration" appended holds the best stars and best time. UnlockLevels
 * handles a finished level. It reads the chapter from ChaptersController and the level from
 * CurrentLevelIndex, records the result through SetLevelStarsAndTime, and opens the next level, or
 * the next chapter after the last level. The fields _chapterIndex and _levelIndex are scratch
 * values that several methods overwrite. Better results also update GameSettingsManager's star
 * total and game-service scores and achievements.
 */
using UnityEngine;
using SA.Common.Pattern;

public class LevelsController
{
    public static int levels = 5;
	private static LevelsController _instance;

	private int _chapterIndex = 0;

	private int _levelIndex = 0;

	public static LevelsController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new LevelsController();
			}
			return _instance;
		}
	}

	/// <summary>
	/// 1-based level within the current chapter; held only in memory, not in PlayerPrefs.
	/// </summary>
	public int CurrentLevelIndex { get; set; }

	public void LockLevels()
	{
        CurrentLevelIndex = 1;

		// Afterwards each chapter has level 1 open, levels 2 to levels closed, and all stars and
		// times erased.
		for (int i1 = 0; i1 < ChaptersController.chapters; i1++)
		{
			_chapterIndex = i1 + 1;

            RemoveStarsAndTime(_chapterIndex, 1);
			PlayerPrefs.SetInt("Level" + _chapterIndex.ToString() + ":" + 1.ToString(), 1);
			
			for (int i2 = 1; i2 < levels; i2++)
			{
				_levelIndex = i2 + 1;

				RemoveStarsAndTime(_chapterIndex, _levelIndex);
				PlayerPrefs.SetInt("Level" + _chapterIndex.ToString() + ":" + _levelIndex.ToString(), 0);
			}
		}

		PlayerPrefs.Save();
    }

    /// <summary>
    /// Level 1 is opened but keeps its stars and time; levels 2 onward are cleared and closed. Does
    /// not call Save itself.
    /// </summary>
    public void LockSpecificChapter(int chapterIndex)
    {
        PlayerPrefs.SetInt("Level" + chapterIndex.ToString() + ":" + 1.ToString(), 1);

        for (int i = 1; i < levels; i++)
        {
            _levelIndex = i + 1;

            RemoveStarsAndTime(chapterIndex, _levelIndex);
            PlayerPrefs.SetInt("Level" + chapterIndex.ToString() + ":" + _levelIndex.ToString(), 0);
        }
    }

    public void UnlockAllLevels()
    {
        for (int i1 = 0; i1 < ChaptersController.chapters; i1++)
        {
            _chapterIndex = i1 + 1;

            for (int i2 = 0; i2 < levels; i2++)
            {
                _levelIndex = i2 + 1;

                PlayerPrefs.SetInt("Level" + _chapterIndex.ToString() + ":" + _levelIndex.ToString(), 1);
            }
        }
        PlayerPrefs.Save();
    }

    	public int GetStarsOfLevel(int chapterIndex, int lvlIndex)
	{
        if (chapterIndex > 5)
        {
            Debug.Log("Get stars from chapter: " + chapterIndex);
            Debug.Log("Get stars from level: " + lvlIndex);
        }
        // 0 when no stars are stored.
        return PlayerPrefs.GetInt("Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString() + "stars", 0);
	}

	public int GetJourneyDuration(int chapterIndex, int lvlIndex)
	{
		// int.MaxValue when no time is stored, so any real time beats it.
		return PlayerPrefs.GetInt("Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString() + "duration", int.MaxValue);
	}

	public bool IsLevelUnlocked(int chapterIndex, int lvlIndex)
	{
		return PlayerPrefs.GetInt("Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString(), 0) == 1;
	}

	public bool IsLevelPassed(int chapterIndex, int lvlIndex)
	{
		// A missing key reads as -1, so a level counts as passed once any star count, even 0, is
		// stored.
		return PlayerPrefs.GetInt("Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString() + "stars", -1) >= 0;
	}

	public void UnlockLevel(int chapterIndex, int lvlIndex, int stars, int duration)
	{       
        // Sets the flag only if the unlock key already exists; lvlIndex is the level being opened.
        if (PlayerPrefs.HasKey("Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString()))
        {
            PlayerPrefs.SetInt("Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString(), 1);
        }
        // The result belongs to the level just finished, one before the opened one: opening level
        // 3 records stars for level 2.
        SetLevelStarsAndTime(chapterIndex, lvlIndex - 1, stars, duration);
        PlayerPrefs.Save();
	}

	public void SetLevelStarsAndTime(int chapterIndex, int lvlIndex, int stars, int duration)
	{
        string starsKey = "Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString() + "stars";
        string durationKey = "Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString() + "duration";

        // Both keys present means the level was finished before, so replaying it unlocks this
        // achievement.
        if (PlayerPrefs.HasKey(starsKey) && PlayerPrefs.HasKey(durationKey))
        {
            UM_GameServiceManager.Instance.UnlockAchievement(AchievementAndLeaderboradKeysID.DEJAVU);
        }

		// Stars only ever rise. The total grows by the difference: stored 1 and new 3 adds 2. With
		// nothing stored, GetStarsOfLevel gives 0 and the whole count is added.
		if (PlayerPrefs.GetInt(starsKey, -1) < stars)
		{
            GameSettingsManager.Instance.TotalStars = GameSettingsManager.Instance.TotalStars + (stars - GetStarsOfLevel(chapterIndex, lvlIndex));
			PlayerPrefs.SetInt(starsKey, stars);
		}

		// A lower time replaces the stored one and is submitted to a leaderboard id such as
		// "Level2.3" for chapter 2, level 3.
		if (PlayerPrefs.GetInt(durationKey, int.MaxValue) > duration)
		{
			PlayerPrefs.SetInt(durationKey, duration);
            UM_GameServiceManager.Instance.SubmitScore("Level" + chapterIndex.ToString() + "." + lvlIndex.ToString(), duration, true);
		}

		PlayerPrefs.Save();
	}

	private void RemoveStarsAndTime(int chapterIndex, int lvlIndex)
	{
		string starsKey = "Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString() + "stars";
		string durationKey = "Level" + chapterIndex.ToString() + ":" + lvlIndex.ToString() + "duration";

		if (PlayerPrefs.HasKey(starsKey))
		{
			PlayerPrefs.DeleteKey(starsKey);
		}
		
		if (PlayerPrefs.HasKey(durationKey))
		{
			PlayerPrefs.DeleteKey(durationKey);
		}

		PlayerPrefs.Save();
	}

	public void UnlockLevels(int stars, int duration)
	{
		_chapterIndex = ChaptersController.Instance.CurrentChapterIndex;
        // The level after the one just finished.
        _levelIndex = CurrentLevelIndex + 1;

        Debug.Log("Chapter index: " + _chapterIndex);
        Debug.Log("Level index: " + CurrentLevelIndex);
        Debug.Log("Stars: " + stars);
		
		if (_chapterIndex == 1 && CurrentLevelIndex == 1)
		{
			UM_GameServiceManager.Instance.UnlockAchievement(AchievementAndLeaderboradKeysID.NEW_COMER);
		}
		
		if (_chapterIndex == 5 && CurrentLevelIndex == 4)
		{
			UM_GameServiceManager.Instance.UnlockAchievement(AchievementAndLeaderboradKeysID.OLD_FAG);
		}

        // Before the last level, the next level is opened if it is still closed, with the result
        // recorded through UnlockLevel; otherwise the result is recorded directly.
        if (CurrentLevelIndex < LevelsController.levels)
		{	
            if (IsLevelUnlocked(_chapterIndex, _levelIndex) == false)
			{
				UnlockLevel(_chapterIndex, _levelIndex, stars, duration);
			}
			else
			{
                SetLevelStarsAndTime(_chapterIndex, CurrentLevelIndex, stars, duration);
			}
		}
		else
		{
            // On the last level, the result is recorded. If another chapter exists and is still
            // closed, it becomes current and play resets to level 1: finishing chapter 2, level 5
            // opens chapter 3.
            SetLevelStarsAndTime(_chapterIndex, CurrentLevelIndex, stars, duration);
            if (ChaptersController.chapters > _chapterIndex && !ChaptersController.Instance.IsChapterUnlocked(_chapterIndex + 1))
			{
				ChaptersController.Instance.UnlockChapter(_chapterIndex + 1, true);
                CurrentLevelIndex = 1;
			}
		}
	}
}
