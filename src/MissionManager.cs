using UnityEngine;

/// <summary>
/// Lazily created singleton; not a MonoBehaviour, so it lives outside any scene and holds no state
/// besides the field below.
/// </summary>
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

	/// <summary>
	/// Stores the flag as 1 under the key "levelName:missionName" and saves right away.
	/// </summary>
	public void SetMissionCompletedStatus (string levelName, string missionName)
	{
		PlayerPrefs.SetInt (levelName + ":" + missionName, 1);
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Reads the key with a "Level" prefix, so a level named "1" is looked up as
	/// "Level1:missionName"; callers must pass names that match the key the setter wrote.
	/// </summary>
	public bool IsMissionCompleted (string levelName, string missionName)
	{
		return PlayerPrefs.GetInt ("Level" + levelName + ":" + missionName, 0) == 1;
	}
}
