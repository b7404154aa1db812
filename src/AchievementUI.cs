/*
 * Shows one achievement as locked or unlocked, with a steps counter for incremental ones. The
 * achievement is looked up by achievementID once in Awake, and its progress is read from the game
 * service manager each time the object is enabled.
 */
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour
{
    public Text achievementProgress;

    public GameObject lockedAchievement;

    public GameObject unlockedAchievement;

    public string achievementID = string.Empty;

    private UM_Achievement _achievement;

    private float _progress;

    private void Awake()
    {
        this._achievement = UltimateMobileSettings.Instance.GetAchievementById(this.achievementID);
    }

    private void OnEnable()
    {
        this.UpdateView();
    }

    private void UpdateView()
    {
        this._progress = Singleton<UM_GameServiceManager>.Instance.GetAchievementProgressInSteps(this._achievement);
        if (this._achievement.IsIncremental)
        {
            // Unlocked only when progress equals the step count exactly: with 5 steps, 5 unlocks
            // and 4 stays locked.
            this.unlockedAchievement.SetActive(this._progress == this._achievement.Steps);
        }
        else
        {
            // A non-incremental achievement counts as unlocked only when its progress reads
            // exactly 1.
            this.unlockedAchievement.SetActive(this._progress == 1f);
        }
        this.lockedAchievement.SetActive(!this.unlockedAchievement.activeSelf);
        if (this._achievement.IsIncremental)
        {
            // Progress 3 of 10 steps shows as "3/10"; non-incremental achievements show no text.
            this.achievementProgress.text = string.Format("{0}/{1}", this._progress, this._achievement.Steps);
        }
        else
        {
            this.achievementProgress.text = string.Empty;
        }
    }
}
