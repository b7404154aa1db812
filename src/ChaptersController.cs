/*
 * Tracks which chapters are open and which one the player is in, storing each chapter as a
 * PlayerPrefs flag under "Chapter" plus a 1-based number (1 open, 0 locked). The shared instance
 * loads the current chapter from PlayerPrefs when it is first created and writes it back whenever
 * it changes. Per-level work goes to LevelsController, and UnlockChapter raises OnChapterUnlocked
 * so listeners learn of newly opened chapters.
 */
using UnityEngine;
using SA.Common.Pattern;

public class ChaptersController
{
    public static int chapters = 6;	

	private static ChaptersController _instance;

	/// <summary>
	/// Read once, when the shared instance is built; 1 when nothing has been saved.
	/// </summary>
	private int _currentChapterIndex = PlayerPrefs.GetInt("CurrentChapterIndex", 1);

	public static ChaptersController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ChaptersController();
			}
			return _instance;
		}
	}

    public int CurrentChapterIndex
    {
        get
        {
            return _currentChapterIndex;
        }
        set
        {
            // Assigning the same value skips both the write and the Save call.
            if (_currentChapterIndex != value)
            {
                _currentChapterIndex = value;
                PlayerPrefs.SetInt("CurrentChapterIndex", _currentChapterIndex);
                PlayerPrefs.Save();
            }
        }
    }

	public void LockChapters()
    {
        string chapterKey = "Chapter1";
        CurrentChapterIndex = 1;
        PlayerPrefs.SetInt(chapterKey, 1);

        // Chapter 1 stays open; with chapters at 6 this sets Chapter2 through Chapter6 to 0.
        for (int i = 1; i < chapters; i++)
        {
            chapterKey = "Chapter" + (i+1).ToString();
            PlayerPrefs.SetInt(chapterKey, 0);
        }

        PlayerPrefs.Save();
	}

    public void LockChapter()
    {
        string chapterKey = "Chapter" + chapters.ToString();

        // The body runs only while the last chapter's key is absent, then creates that key, so it
        // acts once until the key is deleted.
        if (PlayerPrefs.HasKey(chapterKey))
        {
            return;
        } else
        {
            LevelsController.Instance.LockSpecificChapter(chapters);
            GameSettingsManager.Instance.CheckControllSettings();
            PlayerPrefs.SetInt(chapterKey, 0);
            PlayerPrefs.Save();
        }
    }

    public void UnlockAllChapters()
    {
        string chapterKey = string.Empty;
        for (int i = 1; i < chapters; i++)
        {
            chapterKey = "Chapter" + (i + 1).ToString();
            PlayerPrefs.SetInt(chapterKey, 1);
        }
    }

    public static event Callback<int> OnChapterUnlocked;

    public bool IsChapterUnlocked(int index)
	{
		return PlayerPrefs.GetInt("Chapter" + index.ToString(), 0) == 1;
	}

	public void UnlockChapter(int chapterIndex, bool setNewChapter = true)
	{
        // Only chapters whose key already exists are changed; a number never written by a lock
        // method is ignored.
        if (PlayerPrefs.HasKey("Chapter" + chapterIndex.ToString()))
        {
            if (chapterIndex == 2)
            {
                UM_GameServiceManager.Instance.UnlockAchievement(AchievementAndLeaderboradKeysID.FIRTS_OF_FIVE);
            }

            PlayerPrefs.SetInt("Chapter" + chapterIndex.ToString(), 1);

            if (setNewChapter)
            {
                CurrentChapterIndex = chapterIndex;
            }

            // Listeners run after the flag and the current chapter are set, but before Save.
            if (OnChapterUnlocked != null)
            {
                OnChapterUnlocked(chapterIndex);
            }

            PlayerPrefs.Save();
        }
	}

	public int GetTotalStars(int chapterIndex)
	{
        int totalStars = 0;

		// Sums levels 1 through LevelsController.levels; levels with no stored stars add 0.
		for (int i = 0; i < LevelsController.levels; i++)
		{
			totalStars += LevelsController.Instance.GetStarsOfLevel(chapterIndex, i + 1);
		}
        return totalStars;
    }
}
