/*
 * A lazily created singleton that records mission completion in PlayerPrefs under a
 * "level:mission" key, where 1 means completed.
 */
using UnityEngine;

public class MissionManager 
{
	private static MissionManager _instance;
	public MissionInfo[] missionsInfo;

	public static MissionManager Instance {
		get {
			if (_instance == null) {
				_instance = new MissionManager ();
			}
			return _instance;
		}
	}

	public void SetMissionCompletedStatus (string levelName, string missionName)
	{
		// For example, level "Level1" and mission "M2" write the key "Level1:M2". Save then writes
		// the preferences to disk at once.
		PlayerPrefs.SetInt (levelName + ":" + missionName, 1);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Reads the key "levelName:missionName" that SetMissionCompletedStatus writes.
	/// </summary>
	public bool IsMissionCompleted (string levelName, string missionName)
	{
		// A key that was never set reads as 0, so that mission counts as not completed.
		return PlayerPrefs.GetInt (levelName + ":" + missionName, 0) == 1;
	}
}
