/*
 * Fills the level-complete panel on enable from the statistics manager: mission texts and ticks,
 * earned stars, counters, and the current and best journey times. When the app is not yet rated
 * and the level index is 5 in a chapter whose index is above 1, it shows the current character as
 * a rating prompt. After rating, returning from pause hides that character one second later.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LvlCompleteMenu : MonoBehaviour {

	public ResultCounterUI hinkaliCount;
	public ResultCounterUI bugsCount;
	
	public Text journeyDuration;
	public Text bestJourneyDuration;
	
	public Text[] missionsText;
	public Image[] missionsCompletedStatus;
	
	public GameObject[] lvlCompleteStars;

	public CharacterInfo[] mainCharacters;

	private int _chapterIndex;
	
	private int _levelIndex;

	private Animator _characterAnimator;

	private int _hideCharacterHash = Animator.StringToHash("HideCharacter");
	
	private void OnEnable() {
		UpdateView();
	}

	private void UpdateView() {
		int i = 0;
		// Mission rows are filled in the dictionary's enumeration order, and each completed tick
		// looks up the mission type at the same position in the mission manager's list.
		foreach (var mission in StatisticsManager.Instance.missions) {
			missionsText[i].text = string.Format(mission.Value.missionText, mission.Value.missionValue);
			missionsCompletedStatus[i].gameObject.SetActive(StatisticsManager.Instance.CompletedMissions.Contains(MissionManager.Instance.missionsInfo[i].missionType));
			i++;
		}
		
		// One star is switched on for each completed mission.
		for (int j = 0; j < StatisticsManager.Instance.CompletedMissionsCount; j++) {
			lvlCompleteStars[j].SetActive(true);
		}
		
		hinkaliCount.score = StatisticsManager.Instance.HinkaliCount;
		bugsCount.score = StatisticsManager.Instance.BugsCount;
		_chapterIndex = GameMenuBehaviour.Instance.CurrentChapterIndex;
		_levelIndex = GameMenuBehaviour.Instance.CurrentLevelIndex;

		// The chapter and level indices must be set before UpdateRateUsCat reads them.
		UpdateRateUsCat();
		
		journeyDuration.text = JourneyDuration((int)StatisticsManager.Instance.JourneyDuration);
		
		bestJourneyDuration.text = JourneyDuration(LevelsController.Instance.GetJourneyDuration(_chapterIndex, _levelIndex));
	}
	
	private string JourneyDuration(int duration) {
		// Formats seconds as minutes and seconds with two digits each, so 125 gives 02:05.
		return $"{duration/60:00}:{duration%60:00}";
	}

	public void ShowRateUsDialog() {
		if (GameSettingsManager.Instance.IsAppRated) {
			return;
		}
		GameSettingsManager.Instance.IsAppRated = true;
		_characterAnimator.GetComponent<Button>().interactable = false;
		AndroidNativeUtility.RedirectToGooglePlayRatingPage("market://details?q=pname:com.example.app");
	}

	private void OnApplicationPause(bool pause) {
		// There is nothing to hide if the rating prompt character was never shown.
		if (_characterAnimator == null) {
			return;
		}
		if (!pause && GameSettingsManager.Instance.IsAppRated) {
			StartCoroutine(DisableDialogWithDelay());
		}
	}

	private void UpdateRateUsCat() {
		if (GameSettingsManager.Instance.IsAppRated) {
			return;
		}
		
		if (_chapterIndex > 1 && _levelIndex == 5) {
			CharacterInfo characterInfo = Array.Find(mainCharacters,mc => mc.characterType == CharacterSelectController.Instance.CurrentCharacter);
			_characterAnimator = characterInfo.character.GetComponent<Animator>();
			_characterAnimator.gameObject.SetActive(true);
		}
	}

	private IEnumerator DisableDialogWithDelay() {
		yield return new WaitForSecondsRealtime(1f);
		_characterAnimator.SetBool(_hideCharacterHash,true);
	}
}
