/*
 * Caps frame rate and connects game services on Awake; Start locks all elements, then assigns
 * first-level missions until the first story is shown, else locks chapters and unlocks specific
 * characters.
 */
using UnityEngine;

public class GameSetup : MonoBehaviour {

	public MissionInfo[] firstLevelMission;

	void Awake () 
    {
        Application.targetFrameRate = 60;
        UM_GameServiceManager.Instance.Connect();
	}
	
	void Start () 
    {
        GameSettingsManager.Instance.LockAllElements();
        if (!GameSettingsManager.Instance.IsFirstStoryShown)
        {
            MissionManager.Instance.missionsInfo = firstLevelMission;
        }
        else
        {
            ChaptersController.Instance.LockChapter();
            CharacterSelectController.Instance.UnlockSpecificCharacters();
        }
	}
}
