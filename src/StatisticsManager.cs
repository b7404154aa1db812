/*
 * Singleton that counts dumplings (hinkali), bugs, needed elements and journey time for the
 * current level. It keeps mission progress in a dictionary built from MissionManager data and
 * tracks one progress counter per achievement category against three tiered step targets.
 * Collection events from other components increment the counters, and the property setters update
 * missions, unlock achievements at exact step counts and raise change events. At level end it
 * checks the time-based mission, hands the completed count and time to LevelsController and pushes
 * achievement progress. Achievement objects are fetched in Start, so counters must not change
 * before Start has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SA.Common.Pattern;
using UnityEngine;

public class StatisticsManager : MonoBehaviour {
    private int _hinkaliCount;
    private int _bugsCount;
    private float _journeyDuration;
    private int _neededElementsCount;

    /// <summary>
    /// One shared progress counter for all three bug tiers, seeded in Start from the Pro tier's
    /// stored steps.
    /// </summary>
    private int _bugDestroyerPro;

    /// <summary>
    /// Shared counters for the dumpling and enemy tiers, seeded the same way.
    /// </summary>
    private int _dumplingDestroyerPro;
    private int _monsterKillerPro;

    private UM_Achievement _bugDestroyerJuniorAchievement;
    private UM_Achievement _bugDestroyerSeniorAchievement;
    private UM_Achievement _bugDestroyerProAchievement;

    private UM_Achievement _dumplingDestroyerJuniorAchievement;
    private UM_Achievement _dumplingDestroyerSeniorAchievement;
    private UM_Achievement _dumplingDestroyerProAchievement;

    private UM_Achievement _monsterKillerJuniorAchievement;
    private UM_Achievement _monsterKillerSeniorAchievement;
    private UM_Achievement _monsterKillerProAchievement;

    /// <summary>
    /// MISSION
    /// </summary>
    private Mission _hinkaliMission;

    /// <summary>
    /// These mission fields serve only as out targets for TryGetValue; _hinkaliMission is reused
    /// for both the hinkali and candy missions.
    /// </summary>
    private Mission _bugMission;

    private Mission _journeyMission;

    /// <summary>
    /// Filled in Awake with one entry per MissionManager info, each starting at count 0.
    /// Dictionary.Add throws if two infos share a mission type.
    /// </summary>
    public Dictionary<MissionType, Mission> missions = new Dictionary<MissionType, Mission>();
    /// <summary>
    /// Completed mission types; the list's Count is what LevelsController receives at level end.
    /// </summary>
    private List<MissionType> _completedMissions = new List<MissionType>();

    public static event Callback OnHinkaliValueChanged;

    public static event Callback OnBugsValueChanged;

    public static event Callback<string> OnMissionCompleted;

    public static event Callback<NeededObject> OnNeededElementsCountChanged;

    public static StatisticsManager Instance { get; private set; }

    public List<MissionType> CompletedMissions {
        get { return _completedMissions; }
    }

    public int CompletedMissionsCount {
        get { return _completedMissions.Count; }
    }

    public int HinkaliCount {
        get { return _hinkaliCount; }
        set {
            // Dumpling achievements advance only when the value increases and the current chapter
            // index is below ChaptersController.chapters. Decreases, equal sets and later chapters
            // leave them untouched.
            if (value > _hinkaliCount && ChaptersController.Instance.CurrentChapterIndex < ChaptersController.chapters)
            {
                UpdateDumlingsAchievements();
            }
            _hinkaliCount = value;
            if (missions.ContainsKey(MissionType.COLLECT_HINKALI))
            {
                MissionType type = MissionType.COLLECT_HINKALI;
                if (missions.TryGetValue(type, out _hinkaliMission))
                {
                    _hinkaliMission.count = _hinkaliCount;
                    // Completion needs an exact match. With missionValue 10, reaching 10 completes
                    // the mission and raises the event once. Passing 11 changes nothing, but
                    // dropping to 9 removes it, so climbing back to 10 completes it again.
                    if (!_completedMissions.Contains(type) && _hinkaliMission.count == _hinkaliMission.missionValue)
                    {
                        _completedMissions.Add(type);
                        if (OnMissionCompleted != null)
                            OnMissionCompleted(string.Format(_hinkaliMission.missionText, _hinkaliMission.missionValue));
                    } else if (_completedMissions.Contains(type) && _hinkaliMission.count < _hinkaliMission.missionValue)
                    {
                        _completedMissions.Remove(type);
                    }
                }
            }
            // The candy mission reads the same dumpling count, so both mission types follow
            // HinkaliCount.
            if (missions.ContainsKey(MissionType.COLLECT_CANDIES))
            {
                MissionType type = MissionType.COLLECT_CANDIES;
                if (missions.TryGetValue(type, out _hinkaliMission))
                {
                    _hinkaliMission.count = _hinkaliCount;
                    if (!_completedMissions.Contains(type) && _hinkaliMission.count == _hinkaliMission.missionValue)
                    {
                        _completedMissions.Add(type);
                        if (OnMissionCompleted != null)
                            OnMissionCompleted(string.Format(_hinkaliMission.missionText, _hinkaliMission.missionValue));
                    }
                    else if (_completedMissions.Contains(type) && _hinkaliMission.count < _hinkaliMission.missionValue)
                    {
                        _completedMissions.Remove(type);
                    }
                }
            }
            if (OnHinkaliValueChanged != null) OnHinkaliValueChanged();
        }
    }

    public int BugsCount {
        get { return _bugsCount; }
        set {
            _bugsCount = value;
            // Bug achievements advance on every set, whatever the new value.
            UpdateBugsAchievements();
            if (missions.ContainsKey(MissionType.COLLECT_BUGS))
            {
                MissionType type = MissionType.COLLECT_BUGS;
                if (missions.TryGetValue(type, out _bugMission))
                {
                    _bugMission.count = _bugsCount;
                    // Adds the type whenever the count equals missionValue exactly; this setter
                    // never removes it again.
                    if (_bugMission.count == _bugMission.missionValue)
                    {
                        _completedMissions.Add(type);
                        if (OnMissionCompleted != null)
                            OnMissionCompleted(string.Format(_bugMission.missionText, _bugMission.missionValue));
                    }
                }
            }
            if (OnBugsValueChanged != null) OnBugsValueChanged();
        }
    }

    public float JourneyDuration {
        get { return _journeyDuration; }
        set {
            // Stores the value only when the whole-second part changes. Setting 12.3 then 12.9
            // keeps 12.3, and 13.1 is stored, so the getter can trail by under a second.
            if ((int)_journeyDuration != (int)value)
            {
                _journeyDuration = value;
            }
        }
    }

    public int NeededElementsCount {
        get { return _neededElementsCount; }
        set {
            if (_neededElementsCount != value)
            {
                _neededElementsCount = value;
            }
        }
    }

    private void Awake () {
        // The first instance becomes the singleton, and any later one destroys its GameObject.
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);
        // With no mission info the dictionary stays empty, and every mission check in the setters
        // is skipped.
        if (MissionManager.Instance.missionsInfo == null)
            return;
        for (int i = 0; i < MissionManager.Instance.missionsInfo.Length; i++)
        {
            // Mission text is localized using the lower-cased enum name as the key.
            missions.Add(MissionManager.Instance.missionsInfo[i].missionType,
                new Mission(LocalizationManager.Instance.LocalizedText(MissionManager.Instance.missionsInfo[i].missionType.ToString().ToLower()),
                MissionManager.Instance.missionsInfo[i].missionValue,
                0));
        }
    }

    private void Start()
    {
        // Achievements must be fetched first, because GetAchievementsProgress reads the Pro tiers.
        GetAchievements();
        GetAchievementsProgress();
    }

    private void OnEnable()
    {
        LevelBugMove.OnBugCollected += OnBugCollected;
        PlayerBehaviour.OnHinkaliCollected += OnHinkaliCollected;
        CandyObject.OnCandyCollected += OnCandyCollected;
        LevelEndTrigger.OnLevelEnd += OnLevelFinish;
        FlyingEnemyBehavior.OnEnemyDied += UpdateEnemyKilledAchievement;
    }

    private void OnDisable()
    {
        LevelBugMove.OnBugCollected -= OnBugCollected;
        PlayerBehaviour.OnHinkaliCollected -= OnHinkaliCollected;
        CandyObject.OnCandyCollected -= OnCandyCollected;
        LevelEndTrigger.OnLevelEnd -= OnLevelFinish;
        FlyingEnemyBehavior.OnEnemyDied -= UpdateEnemyKilledAchievement;
        // A completed level has already pushed progress in OnLevelFinish; this push covers leaving
        // a level any other way.
        if (!GameMenuBehaviour.Instance.IsLevelCompleted)
        {
            SaveAchievementsProgress();
        }
    }

    private void OnLevelFinish()
    {
        // A journey of 180 whole seconds or less unlocks the speed achievement.
        if ((int) JourneyDuration <= 180)
        {
            UM_GameServiceManager.Instance.UnlockAchievement(AchievementAndLeaderboradKeysID.SPEEDY_CAT);
    	}

        if (missions.ContainsKey(MissionType.FINISH_UNDER))
        {
            MissionType type = MissionType.FINISH_UNDER;
            if (missions.TryGetValue(type, out _journeyMission))
            {
                _journeyMission.count = (int) JourneyDuration;
                // missionValue is taken as minutes. With missionValue 3, a 180 s journey completes
                // the mission and 181 s does not.
                if (_journeyMission.count <= _journeyMission.missionValue*60)
                    _completedMissions.Add(type);
            }
        }
        for (int i = 0; i < CompletedMissions.Count; i++)
        {
            Debug.Log("Completed mission: " + CompletedMissions[i]);
        }
        Debug.Log("Completed missions count: " + CompletedMissionsCount);
        // Receives the number of completed missions and the journey time truncated to whole
        // seconds.
        LevelsController.Instance.UnlockLevels(CompletedMissionsCount, (int)JourneyDuration);
        SaveAchievementsProgress();
    }

    private void OnBugCollected()
    {
        BugsCount++;
    }

    private void OnHinkaliCollected()
    {
        HinkaliCount++;
    }

    private void OnCandyCollected(NeededObject id)
    {
        // The counter only counts; the collected object's id is passed on to listeners alone.
        NeededElementsCount++;
        if (OnNeededElementsCountChanged != null) OnNeededElementsCountChanged(id);
    }

    private void UpdateBugsAchievements()
    {
        // One counter serves three tiers, and each tier unlocks on the exact step where the
        // counter equals its Steps. With Steps 10, 50 and 100, the junior tier unlocks on the 10th
        // bug and the pro tier on the 100th. A counter seeded above a tier's Steps never hits it
        // here.
        _bugDestroyerPro++;
        if (_bugDestroyerPro == _bugDestroyerJuniorAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_bugDestroyerJuniorAchievement);
        if(_bugDestroyerPro == _bugDestroyerSeniorAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_bugDestroyerSeniorAchievement);
        if(_bugDestroyerPro == _bugDestroyerProAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_bugDestroyerProAchievement);
    }

    private void SaveBugsAchievementProgress()
    {
        // Reports current steps only to tiers whose target has not been reached yet; tiers at or
        // past their Steps are skipped.
        if (_bugDestroyerPro < _bugDestroyerJuniorAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_bugDestroyerJuniorAchievement, _bugDestroyerPro);
        if (_bugDestroyerPro < _bugDestroyerSeniorAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_bugDestroyerSeniorAchievement, _bugDestroyerPro);
        if (_bugDestroyerPro < _bugDestroyerProAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_bugDestroyerProAchievement, _bugDestroyerPro);
    }

    private void UpdateDumlingsAchievements()
    {
        // Same tier pattern as the bugs, driven by dumpling increases from HinkaliCount.
        _dumplingDestroyerPro++;
        if (_dumplingDestroyerPro == _dumplingDestroyerJuniorAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_dumplingDestroyerJuniorAchievement);
        if (_dumplingDestroyerPro == _dumplingDestroyerSeniorAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_dumplingDestroyerSeniorAchievement);
        if (_dumplingDestroyerPro == _dumplingDestroyerProAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_dumplingDestroyerProAchievement);
    }

    private void SaveDumplingsAchievementProgress()
    {
        if (_dumplingDestroyerPro < _dumplingDestroyerJuniorAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_dumplingDestroyerJuniorAchievement, _dumplingDestroyerPro);
        if (_dumplingDestroyerPro < _dumplingDestroyerSeniorAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_dumplingDestroyerSeniorAchievement, _dumplingDestroyerPro);
        if (_dumplingDestroyerPro < _dumplingDestroyerProAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_dumplingDestroyerProAchievement, _dumplingDestroyerPro);
    }

    private void UpdateEnemyKilledAchievement()
    {
        // Same tier pattern, driven by the enemy-died event.
        _monsterKillerPro++;
        if (_monsterKillerPro == _monsterKillerJuniorAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_monsterKillerJuniorAchievement);
        if (_monsterKillerPro == _monsterKillerSeniorAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_monsterKillerSeniorAchievement);
        if (_monsterKillerPro == _monsterKillerProAchievement.Steps)
            UM_GameServiceManager.Instance.UnlockAchievement(_monsterKillerProAchievement);
    }

    private void SaveEnemyKilledAchievementProgress()
    {
        if (_monsterKillerPro < _monsterKillerJuniorAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_monsterKillerJuniorAchievement, _monsterKillerPro);
        if (_monsterKillerPro < _monsterKillerSeniorAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_monsterKillerSeniorAchievement, _monsterKillerPro);
        if (_monsterKillerPro < _monsterKillerProAchievement.Steps)
            UM_GameServiceManager.Instance.IncrementAchievementByCurrentSteps(_monsterKillerProAchievement, _monsterKillerPro);
    }

    private void GetAchievements()
    {
        // Looks up all nine achievement definitions by id from the UltimateMobile settings.
        _bugDestroyerJuniorAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.BUG_DESTROYER_JUNIOR);
        _bugDestroyerSeniorAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.BUG_DESTROYER_SENIOR);
        _bugDestroyerProAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.BUG_DESTROYER_PRO);

        _dumplingDestroyerJuniorAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.DUMPLING_EATER_JUNIOR);
        _dumplingDestroyerSeniorAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.DUMPLING_EATER_SENIOR);
        _dumplingDestroyerProAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.DUMPLING_EATER_PRO);

        _monsterKillerJuniorAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.MONSTER_KILLER_JUNIOR);
        _monsterKillerSeniorAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.MONSTER_KILLER_SENIOR);
        _monsterKillerProAchievement = UltimateMobileSettings.Instance.GetAchievementById(AchievementAndLeaderboradKeysID.MONSTER_KILLER_PRO);
    }

    private void GetAchievementsProgress()
    {
        // Each category is seeded from its Pro tier's stored step progress, so one value restores
        // the shared counter for all three tiers.
        _bugDestroyerPro = UM_GameServiceManager.Instance.GetAchievementProgressInSteps(_bugDestroyerProAchievement);
        _dumplingDestroyerPro = UM_GameServiceManager.Instance.GetAchievementProgressInSteps(_dumplingDestroyerProAchievement);
        _monsterKillerPro = UM_GameServiceManager.Instance.GetAchievementProgressInSteps(_monsterKillerProAchievement);
    }

    private void SaveAchievementsProgress()
    {
        // Pushes all three categories to the game service.
        SaveBugsAchievementProgress();
        SaveDumplingsAchievementProgress();
        SaveEnemyKilledAchievementProgress();
    }
}
