/*
 * Fills mission labels from localized format strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionsUI : MonoBehaviour
{
    public Text[] missionsText;
    public Image[] missionsCompletedStatus;

    public void UpdateView(MissionInfo[] missionInfo)
    {
        if (missionsText == null)
        {
            return;
        }
        // Loops over missionInfo, so missionsText needs at least as many entries. Each key is the
        // lowercased mission type name, and the mission value fills the format placeholder.
        for (int i = 0; i < missionInfo.Length; i++)
        {
            missionsText[i].text = string.Format(LocalizationManager.Instance.LocalizedText(missionInfo[i].missionType.ToString().ToLower()), missionInfo[i].missionValue.ToString());
        }
    }
}
