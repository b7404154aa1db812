/*
 * Counts a Text label up from 0 to score over duration seconds of unscaled time, and counts again
 * each time the object is re-enabled after Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResultCounterUI : MonoBehaviour
{
    public float duration;
    public int score;

    private Text scoreText;
    private bool _isStarted;

    private void OnEnable() {
        // On the first enable scoreText is not fetched yet, so the count waits for Start.
        if (_isStarted) {
            AnimateText();
        }
    }

    private void Start() {
        _isStarted = true;
        scoreText = GetComponent<Text>();
        AnimateText();
    }

    private void AnimateText() {
        scoreText.text = "0";
        StartCoroutine(CountTo(score));
    }

    private IEnumerator CountTo(int target) {
        int start = 0;
        // Unscaled delta keeps counting while paused; with duration 2 and score 100, timer 1 shows
        // 50.
        for (float timer = 0; timer < duration; timer += Time.unscaledDeltaTime) {
            float progress = timer / duration;
            // Kept local, so score stays the target for the count on the next enable.
            int shown = (int) Mathf.Lerp(start, target, progress);
            scoreText.text = shown.ToString();
            yield return null;
        }
        // The loop ends before progress reaches 1, and is skipped when duration is 0, so the exact
        // target is set here.
        scoreText.text = target.ToString();
    }
}
