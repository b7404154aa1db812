/*
 * Shows a localized speech bubble on the left or right of a target transform and keeps it placed
 * there until its canvas group fades out. Each ShowCallout overload checks the alpha of the bubble
 * and of the idle bubble, sets the text, picks a side through GetRandomPosition and starts the
 * HideCallout coroutine, which drives the "Enable" and "Disable" animator triggers. Start must run
 * first, because it caches the animator and the base offset that every position is built from.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CalloutProperties : MonoBehaviour {
    public bool IsLocal { get; set; }

    public Transform calloutObject;
    public RectTransform calloutCanvas;
    public RectTransform calloutParent;
    public Text calluotText;
    public CanvasGroup canvasGroup;
    public CanvasGroup idleCanvasGroup;

    protected Animator _calloutAnimator;

    private Vector2 _calloutPosition;
    // Counts the bubbles started, so that a bubble's loop ends once a newer one takes over.
    private int _calloutCount;

    public virtual void Start() {
        _calloutAnimator = canvasGroup.GetComponent<Animator>();

        _calloutPosition = calloutCanvas.localPosition;
    }

    public void ShowCallout(string text, float duration, bool meet = false, bool newPos = true) {
        if (idleCanvasGroup != null && idleCanvasGroup.alpha > 0f)
            return;

        // The callout shows only while the bubble isn't fully visible. A meet request then always
        // shows, and any other request shows only 60% of the time: with alpha 0, meet false and
        // Random.value 0.7, the text is dropped.
        if ((canvasGroup.alpha != 1f && Random.value < .6f && !meet) || (canvasGroup.alpha != 1f && meet)) {
            calluotText.text = LocalizationManager.Instance.LocalizedText(text);
            // With newPos the side is a coin flip. Otherwise the current side is kept: a canvas at
            // x 5 with the object at x 3 gives 1.
            StartCoroutine(HideCallout(duration, newPos ? GetRandomPosition(calluotText.rectTransform, Random.Range(0, 2) == 0 ? -1 : 1) : GetRandomPosition(calluotText.rectTransform, calloutCanvas.position.x > calloutObject.position.x ? 1 : -1)));
        }
    }

    public void ShowCallout(string text, float duration, int xOffset, bool meet = false) {
        if (idleCanvasGroup != null && idleCanvasGroup.alpha > 0f)
            return;

        if ((canvasGroup.alpha != 1f && Random.value < .6f && !meet) || (canvasGroup.alpha != 1f && meet)) {
            calluotText.text = LocalizationManager.Instance.LocalizedText(text);
            StartCoroutine(HideCallout(duration, GetRandomPosition(calluotText.rectTransform, xOffset)));
        }
    }

    /// <summary>
    /// The method draws no random value itself. The sign of xOffset sets the pivot to the
    /// bottom-left or bottom-right corner and mirrors the stored x, so a base of (50, 80) with -1
    /// gives (-50, 80). Only a value of exactly 1 turns the parent and the content 180° about Y.
    /// </summary>
    public Vector3 GetRandomPosition(RectTransform contentTransform, float xOffset) {
        Vector3 randomPos = _calloutPosition;

        calloutCanvas.pivot = xOffset > 0f ? Vector2.zero : Vector2.right;

        randomPos = new Vector2(randomPos.x * xOffset, randomPos.y);

        if (xOffset == 1) {
            calloutParent.localRotation = Quaternion.Euler(0f, 180f, 0f);
            contentTransform.localRotation = Quaternion.Euler(0f, 180f, 0f);

        } else {
            calloutParent.localRotation = Quaternion.Euler(Vector3.zero);
            contentTransform.localRotation = Quaternion.Euler(Vector3.zero);
        }

        return randomPos;
    }

    public void ShowCallout(string calloutText = "", bool trigger = false, Sprite sprite = null) {
        // Unlike the timed overloads, this overload shows only while both bubbles are fully
        // hidden.
        if (canvasGroup.alpha > 0f || (idleCanvasGroup != null && idleCanvasGroup.alpha > 0f))
            return;

        calluotText.text = LocalizationManager.Instance.LocalizedText(calloutText);
        StartCoroutine(HideCallout(0f, GetRandomPosition(calluotText.rectTransform, Random.Range(0, 2) == 0 ? -1 : 1)));
    }

    public void HideCallout() {
        _calloutAnimator.SetTrigger("Disable");
    }

    private IEnumerator HideCallout(float duration, Vector3 pos) {
        // Each call takes a new number, and once a later bubble starts, this loop sees the
        // mismatch and stops.
        int count = ++_calloutCount;
        _calloutAnimator.SetTrigger("Enable");

        if (IsLocal)
            calloutCanvas.localPosition = pos;

        if (duration > 0f) {
            float timeLeft = 0f;

            // The loop runs until the duration has passed and the fade has brought alpha to 0.
            // From then on Disable is set every frame: a duration of 2 at 60 fps triggers it from
            // about frame 120.
            while ((timeLeft < duration || canvasGroup.alpha > 0f) && count == _calloutCount) {
                timeLeft += Time.deltaTime;

                if (!IsLocal)
                    calloutCanvas.position = calloutObject.position + pos * calloutObject.localScale.x;

                if (timeLeft >= duration)
                    HideCallout();

                yield return null;
            }
        } else {
            // With no duration, the bubble stays until HideCallout() is called. The wait lets
            // alpha rise first, so the loop doesn't end at once.
            yield return new WaitUntil(() => canvasGroup.alpha > 0f);

            while (canvasGroup.alpha > 0f && count == _calloutCount) {
                if (!IsLocal)
                    calloutCanvas.position = calloutObject.position + pos * calloutObject.localScale.x;

                yield return null;
            }
        }
    }
}
