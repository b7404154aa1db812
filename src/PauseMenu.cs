/*
 * Fills the pause menu with mission texts, completion marks and the hinkali and bug counts from
 * StatisticsManager. Start writes the texts once and sets _started. After that, each later enable
 * refreshes the counts and marks; the first enable is skipped because it comes before Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
	public ResultCounterUI hinkaliCount;

	public ResultCounterUI bugsCount;

	public Text[] missionsText;

	public Image[] missionsCompletedStatus;

	private bool _started;

	private void OnEnable()
	{
		if (_started)
		{
			UpdateView();
		}
	}

	private void Start()
	{
		int i = 0;
		foreach (KeyValuePair<MissionType, Mission> mission in StatisticsManager.Instance.missions)
		{
			// The text comes from the dictionary entry, but the completion check uses missionsInfo
			// at the same index, so both must list missions in the same order.
			missionsText[i].text = string.Format(mission.Value.missionText, mission.Value.missionValue);
			missionsCompletedStatus[i].gameObject.SetActive(StatisticsManager.Instance.CompletedMissions.Contains(MissionManager.Instance.missionsInfo[i].missionType));
			i++;
		}
		UpdateView();
		_started = true;
	}

	private void UpdateView()
	{
		hinkaliCount.score = StatisticsManager.Instance.HinkaliCount;
		bugsCount.score = StatisticsManager.Instance.BugsCount;
		for (int i = 0; i < StatisticsManager.Instance.missions.Count; i++)
		{
			missionsCompletedStatus[i].gameObject.SetActive(StatisticsManager.Instance.CompletedMissions.Contains(MissionManager.Instance.missionsInfo[i].missionType));
		}
	}
}
