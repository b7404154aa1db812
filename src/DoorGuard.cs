/*
 * Opens a door when the Blob touches its trigger and neededElementsCount equals
 * StatisticsManager's NeededElementsCount. In that case it raises OnDoorOpen(true,
 * openDoorExpressions), fires the obstacle's Activate trigger and disables the trigger collider so
 * the door opens once. Otherwise the first touch raises OnDoorOpen(false, closeDoorExpressions),
 * and every later touch only shows the callout's meet text.
 */
using UnityEngine;

public class DoorGuard : MonoBehaviour
{
    public static event Callback<bool, string[]> OnDoorOpen;

    public Animator obstacleAnimator;
    public NPCCallout npcCallout;

    public string[] closeDoorExpressions;
    public string[] openDoorExpressions;

    public int neededElementsCount = 3;

    /// <summary>
    /// Set after the first refused touch so the closed-door lines are sent only once.
    /// </summary>
    private bool _showCallout;

    [SerializeField]
    private Collider _trigger;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            if (neededElementsCount == StatisticsManager.Instance.NeededElementsCount)
            {
                if (OnDoorOpen != null)
                {
                    OnDoorOpen(true, openDoorExpressions);
                }

                obstacleAnimator.SetTrigger("Activate");
                // Disabling the trigger stops any later touch from raising OnDoorOpen again.
                _trigger.enabled = false;
            }
            else if (_showCallout)
            {
                npcCallout.ShowMeetText();
            }
            else
            {
                if (OnDoorOpen != null)
                {
                    OnDoorOpen(false, closeDoorExpressions);
                }

                _showCallout = true;
            }
        }
    }
}
