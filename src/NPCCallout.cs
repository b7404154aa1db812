using UnityEngine;

/// <summary>
/// A friend's speech bubble, placed beside the friend: a greeting when the Blob meets it, a random
/// line when it is tapped.
/// </summary>
public class NPCCallout : CalloutProperties {
    public string[] meetText;
    public string[] randomText;

    public float meetCalloutDur = 3f;
    public float randomCalloutDur = 2f;

    public override void Start() {
        IsLocal = true;
        if (calloutObject == null)
            calloutObject = transform;

        base.Start();
    }

    public void ShowMeetText() {
        if (meetText.Length != 0)
            ShowCallout(meetText[Random.Range(0, meetText.Length)], meetCalloutDur, true, true);
    }

    public void ShowRandomText() {
        if (randomText.Length != 0)
            ShowCallout(randomText[Random.Range(0, randomText.Length)], randomCalloutDur, false, true);
    }
}
