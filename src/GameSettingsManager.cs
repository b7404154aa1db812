/*
 * Stores game settings and progress flags in PlayerPrefs through one lazily created instance. The
 * control scheme is kept as three int keys (tilt, buttons, new system), and each Select method
 * sets one of them to 1 and the other two to 0. Volumes, story-shown flags, the rated flag and a
 * new-photo flag each have their own key. The star total is read when the instance is created, and
 * every set reports it to the game service achievement and saves it. ResetProgress clears the
 * AllAreLocked guard and calls LockAllElements, which resets photos, achievements, chapters,
 * levels, characters, NPCs and stars in one pass and then sets the guard again.
 */
using SA.Common.Pattern;
using System.IO;
using UnityEngine;

public class GameSettingsManager
{
    private static GameSettingsManager _instance;

    public static event Callback OnChapterUnlocked;

    /// <summary>
    /// Read when the instance is created; later reads use this cached copy, so only writes through
    /// TotalStars keep the cache and the stored value in step.
    /// </summary>
    private int _totalStars = PlayerPrefs.GetInt("TotalStars", 0);

    private UM_Achievement _totalStarsAchievement;

    private GameSettingsManager()
    {
        // Looked up once here, so the first Instance access also queries UltimateMobileSettings
        // for the SUPER_STAR achievement.
        _totalStarsAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.SUPER_STAR);
    }

    public static GameSettingsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameSettingsManager();
            }
            return _instance;
        }
    }

    public bool IsAccelerometerInput
    {
        get
        {
            return PlayerPrefs.GetInt("accelerometer", 0) == 1;
        }
    }

    public bool IsButtonsInput
    {
        get
        {
            return PlayerPrefs.GetInt("buttons", 0) == 1;
        }
    }

    public bool IsNewControlSystemInput
    {
        get { return PlayerPrefs.GetInt("newcontrolsystem", 0) == 1; }
    }

    public bool IsControlsSelected
    {
        get
        {
            // Key presence is enough, whatever the value. After any Select call all three keys
            // exist, so this stays true even if all three hold 0.
            return PlayerPrefs.HasKey("accelerometer") || PlayerPrefs.HasKey("buttons") || PlayerPrefs.HasKey("newcontrolsystem");
        }
    }

    public bool IsFirstStoryShown
    {
        get
        {
            return PlayerPrefs.GetInt("FirstStoryIsShown", 0) == 1;
        }
    }

    public bool IsLastStoryShown
    {
        get
        {
            return PlayerPrefs.GetInt("LastStoryIsShown", 0) == 1;
        }
    }

    /// <summary>
    /// Static and not stored in PlayerPrefs, so it is false each time the app starts.
    /// </summary>
    public static bool IsStoryLoadedFromMainMenu { get; set; }

    public bool IsAppRated
    {
        get
        {
            return PlayerPrefs.GetInt("IsAppRated", 0) == 1;
        }
        set
        {
            // Setting false leaves the stored value as it is, and no Save is called here.
            if (value == true)
            {
                PlayerPrefs.SetInt("IsAppRated", 1);
            }
        }
    }

    public float MusicVolume
    {
        get
        {
            // A missing key reads as 0.
            return PlayerPrefs.GetFloat("music_volume", 0);
        }
    }

    public float SFXVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("sfx_volume", 0);
        }
    }

    private bool IsAllElementsLocked
    {
        get
        {
            return PlayerPrefs.GetInt("AllAreLocked", 0) == 1;
        }
    }

    public bool IsAnyNewInstashot
    {
        get
        {
            return PlayerPrefs.GetInt("NewInstashot", 0) == 1;
        }
    }

    public bool IsStartDLCStoryShown(int chapterIndex)
    {
        // Chapter 2, for example, reads the key FirstStoryIsShown2, which is separate from the
        // unnumbered main-story key.
        return PlayerPrefs.GetInt("FirstStoryIsShown" + chapterIndex.ToString(), 0) == 1;
    }

    public bool IsEndDLCStoryShown(int chapterIndex)
    {
        return PlayerPrefs.GetInt("LastStoryIsShown" + chapterIndex.ToString(), 0) == 1;
    }

    public int TotalStars
    {
        get
        {
            return _totalStars;
        }
        set
        {
            _totalStars = value;
            // Reports the new total as the achievement's current steps before persisting it. This
            // runs on every set, including the 0 written during a reset.
            Singleton<UM_GameServiceManager>.Instance.IncrementAchievementByCurrentSteps(_totalStarsAchievement, _totalStars);
            PlayerPrefs.SetInt("TotalStars", _totalStars);
            PlayerPrefs.Save();
        }
    }

    public void SetMusicVolume(float volume)
    {
        // Compares against the stored value, so an unchanged volume causes no write or save.
        if (volume != MusicVolume)
        {
            PlayerPrefs.SetFloat("music_volume", volume);
            PlayerPrefs.Save();
        }
    }

    public void SetSFXVolume(float volume)
    {
        if (volume != SFXVolume)
        {
            PlayerPrefs.SetFloat("sfx_volume", volume);
            PlayerPrefs.Save();
        }
    }

    public void SelectTilt()
    {
        // Each setter saves on its own, so one selection saves three times. Writing all three keys
        // makes IsControlsSelected true.
        SetButtonsInput(0);
        SetAccelerometerInput(1);
        SetNewControlSystemInput(0);
    }

    public void SetAccelerometerInput(int value)
    {
        PlayerPrefs.SetInt("accelerometer", value);
        PlayerPrefs.Save();
    }

    public void SelectButtons()
    {
        SetButtonsInput(1);
        SetAccelerometerInput(0);
        SetNewControlSystemInput(0);
    }

    public void SetButtonsInput(int value)
    {
        PlayerPrefs.SetInt("buttons", value);
        PlayerPrefs.Save();
    }

    public void SelectNewControlSystem()
    {
        SetButtonsInput(0);
        SetAccelerometerInput(0);
        SetNewControlSystemInput(1);
    }

    public void SetNewControlSystemInput(int value)
    {
        PlayerPrefs.SetInt("newcontrolsystem", value);
        PlayerPrefs.Save();
    }

    public void ResetProgress()
    {
        // Clearing the guard first lets LockAllElements run even though an earlier reset already
        // set it.
        PlayerPrefs.SetInt("AllAreLocked", 0);

        LockAllElements();
    }

    public void LockAllElements()
    {
        // The guard is set at the end of a completed reset, so repeated calls do nothing until
        // ResetProgress clears it.
        if (IsAllElementsLocked) { return; }

        DeleteInstagramPhoto();
        Singleton<UM_GameServiceManager>.Instance.ResetAchievements();

        ChaptersController.Instance.LockChapters();
        LevelsController.Instance.LockLevels();
        CharacterSelectController.Instance.LockAllCharacters();
        MyFriendsManager.Instance.LockAllNPC();

        // Goes through the setter, so the achievement service is also sent 0 steps.
        TotalStars = 0;

        // Only the unnumbered last-story flag is removed; FirstStoryIsShown and the per-chapter
        // DLC flags stay.
        if (PlayerPrefs.HasKey("LastStoryIsShown"))
        {
            PlayerPrefs.DeleteKey("LastStoryIsShown");
        }

        PlayerPrefs.SetInt("AllAreLocked", 1);

        PlayerPrefs.Save();
    }

    public void SetFirstStoryIsShown()
    {
        // Writes only if the key is absent, so an existing value is kept; the save runs either
        // way.
        if (!PlayerPrefs.HasKey("FirstStoryIsShown"))
        {
            PlayerPrefs.SetInt("FirstStoryIsShown", 1);
        }

        PlayerPrefs.Save();
    }

    public void SetLastStoryIsShown()
    {
        if (!PlayerPrefs.HasKey("LastStoryIsShown"))
        {
            PlayerPrefs.SetInt("LastStoryIsShown", 1);
        }

        PlayerPrefs.Save();
    }

    public void SetStartDLCStoryShown(int chapterIndex)
    {
        string key = "FirstStoryIsShown" + chapterIndex.ToString();

        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 1);
        }

        PlayerPrefs.Save();
    }

    public void SetEndDLCStoryShown(int chapterIndex)
    {
        // Chapter 3 gives LastStoryIsShown3, which LockAllElements does not delete.
        string key = "LastStoryIsShown" + chapterIndex.ToString();

        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 1);
        }

        PlayerPrefs.Save();
    }

    public void NewInstashot(bool isNew)
    {
        if (isNew)
        {
            // Already flagged: returns early without saving.
            if (IsAnyNewInstashot) { return; }
            PlayerPrefs.SetInt("NewInstashot", 1);
        }
        else
        {
            // Clearing always writes 0 and saves.
            PlayerPrefs.SetInt("NewInstashot", 0);
        }
        PlayerPrefs.Save();
    }

    private void DeleteInstagramPhoto()
    {
        NewInstashot(false);
        // GetFiles with only a pattern searches the top folder, so each .png directly in
        // persistentDataPath is deleted and subfolders are not searched.
        DirectoryInfo d = new DirectoryInfo(Application.persistentDataPath + "/");
        FileInfo[] Files = d.GetFiles("*.png");
        if (Files == null || Files.Length == 0)
        {
            return;
        }

        for (int i = 0; i < Files.Length; i++)
        {
            Files[i].Delete();
        }
    }

    /// <summary>
    /// If the tilt key exists but holds 0 and the new control system is off, buttons are switched
    /// on. If the key does not exist, nothing changes.
    /// </summary>
    public void CheckControllSettings()
    {
        if (PlayerPrefs.HasKey("accelerometer"))
        {
            if (IsAccelerometerInput || IsNewControlSystemInput) { return; }
            // SetButtonsInput saves at once; the tilt and new-system keys are left as they are.
            SetButtonsInput(1);
        }
    }
}
