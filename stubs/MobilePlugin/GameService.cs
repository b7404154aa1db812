// Stand-in for Stan's Assets' mobile plugin game service (sign-in, achievements, leaderboards): plain, in memory.
using System;
using System.Collections.Generic;
using System.IO;
using SA.Common.Pattern;
using UnityEngine;

public enum UM_ConnectionState { DISCONNECTED, CONNECTING, CONNECTED }

public class UM_Achievement
{
    public string Id;
    public bool IsIncremental;
    public int Steps;
}

/// <summary>The achievements the game is set up with, read from Resources/achievements.txt in the output folder.</summary>
public class UltimateMobileSettings
{
    private static UltimateMobileSettings _instance;
    public static UltimateMobileSettings Instance { get { return _instance ?? (_instance = new UltimateMobileSettings()); } }

    public readonly List<UM_Achievement> Achievements = new List<UM_Achievement>();

    private UltimateMobileSettings()
    {
        // Rows: id, incremental (true/false), steps; '#' starts a comment.
        foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "achievements.txt")))
        {
            string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (f.Length < 3 || f[0].StartsWith("#")) continue;
            Achievements.Add(new UM_Achievement { Id = f[0], IsIncremental = bool.Parse(f[1]), Steps = int.Parse(f[2]) });
        }
    }

    public UM_Achievement GetAchievementById(string id) { return Achievements.Find(a => a.Id == id); }
}

/// <summary>
/// The phone's game service. State is static, kept while the program runs, cleared on EngineHost.Resetting.
/// Connect signs in at once; OnPlayerConnected is raised on the next frame, as the real sign-in answers later.
/// </summary>
public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public static event Action OnPlayerConnected;

    private static UM_ConnectionState _state;
    private static readonly Dictionary<string, int> _progress = new Dictionary<string, int>();
    private static readonly Dictionary<string, long> _scores = new Dictionary<string, long>();

    /// <summary>Best score per leaderboard id (host hook).</summary>
    public static IReadOnlyDictionary<string, long> Scores { get { return _scores; } }

    static UM_GameServiceManager()
    {
        EngineHost.Resetting += () =>
        {
            _state = UM_ConnectionState.DISCONNECTED;
            _progress.Clear();
            _scores.Clear();
            OnPlayerConnected = null;
            EngineHost.Tick -= RaiseConnected;
        };
    }

    public UM_ConnectionState ConnectionSate { get { return _state; } }

    public void Connect()
    {
        if (_state == UM_ConnectionState.CONNECTED) return;
        _state = UM_ConnectionState.CONNECTED;
        Debug.Log("[Game service] Player signed in");
        EngineHost.Tick -= RaiseConnected;
        EngineHost.Tick += RaiseConnected;
    }

    private static void RaiseConnected()
    {
        EngineHost.Tick -= RaiseConnected;
        if (OnPlayerConnected != null) OnPlayerConnected();
    }

    public void UnlockAchievement(string id) { UnlockAchievement(UltimateMobileSettings.Instance.GetAchievementById(id)); }

    public void UnlockAchievement(UM_Achievement achievement)
    {
        _progress[achievement.Id] = achievement.IsIncremental ? achievement.Steps : 1;
    }

    /// <summary>Sets the progress to steps (at most Steps); unlocked once it reaches Steps.</summary>
    public void IncrementAchievementByCurrentSteps(UM_Achievement achievement, int steps)
    {
        _progress[achievement.Id] = Math.Min(steps, achievement.Steps);
    }

    /// <summary>Steps done; an unlocked achievement that is not incremental reports 1.</summary>
    public int GetAchievementProgressInSteps(UM_Achievement achievement)
    {
        int p;
        return _progress.TryGetValue(achievement.Id, out p) ? p : 0;
    }

    public int GetAchievementProgressInSteps(string id) { return GetAchievementProgressInSteps(UltimateMobileSettings.Instance.GetAchievementById(id)); }

    public void ResetAchievements() { _progress.Clear(); }

    /// <summary>Keeps the best score of each leaderboard: the lowest when lowerIsBetter (level times), else the highest.</summary>
    public void SubmitScore(string leaderboardId, long score, bool lowerIsBetter)
    {
        long old;
        if (!_scores.TryGetValue(leaderboardId, out old) || (lowerIsBetter ? score < old : score > old)) _scores[leaderboardId] = score;
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("[Game service] Achievements:");
        foreach (UM_Achievement a in UltimateMobileSettings.Instance.Achievements)
        {
            int p = GetAchievementProgressInSteps(a);
            bool done = a.IsIncremental ? p >= a.Steps : p == 1;
            Debug.Log("  " + a.Id + ": " + (done ? "unlocked" : "locked") + (a.IsIncremental ? " " + p + "/" + a.Steps : ""));
        }
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("[Game service] Leaderboards:");
        if (_scores.Count == 0) Debug.Log("  (no scores)");
        foreach (KeyValuePair<string, long> s in _scores) Debug.Log("  " + s.Key + ": " + s.Value);
    }
}
