/*
 * Gives the player character a speech bubble. Each Show method picks a random line from its own
 * list and passes a per-event duration to the base ShowCallout overloads. A separate idle bubble
 * shows a sprite with its own animator and canvas group and follows the player while its alpha is
 * above 0. A forced idle request first hides the text bubble and waits for its animator state to
 * finish.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CatCallout : CalloutProperties {
    public string[] hittedText;
    public string[] eatingText;
    public string[] shockText;
    public string[] landingText;
    public string[] finishLvlText;
    public string[] randomText;

    public string[] tiredText;
    public string[] sadnessText;
    public string[] happyText;

    public Image idleImage;
    public Animator idleCalloutAnimator;

    public float zoomTriggerDuration;
    public float landingCalloutDur;
    public float hittedCalloutDur;
    public float tiredCalloutDur = 5f;
    public float eatCalloutDur;
    public float endLevelCalloutDur;

    public Sprite[] idleSprites;

    private CanvasGroup _idleCanvasGroup;

    // Animator hashes
    private int _disableHash = Animator.StringToHash("Disable");
    private int _enableHash = Animator.StringToHash("Enable");

    public override void Start() {
        // The bubble follows the player in world space every frame. base.Start then caches the
        // animator and the base offset.
        IsLocal = false;
        calloutObject = FindObjectOfType<PlayerBehaviour>().transform;
        _idleCanvasGroup = idleCalloutAnimator.GetComponent<CanvasGroup>();

        base.Start();
    }

    public void ShowHittedCallout() {
        ShowCallout(hittedText[Random.Range(0, hittedText.Length)], hittedCalloutDur, false, true);
    }

    public void ShowEatingCallout() {
        ShowCallout(eatingText[Random.Range(0, eatingText.Length)], eatCalloutDur, false, true);
    }

    public void ShowShockCallout() {
        ShowCallout(shockText[Random.Range(0, shockText.Length)], zoomTriggerDuration, false, true);
    }

    public void ShowLandingCallout() {
        ShowCallout(landingText[Random.Range(0, landingText.Length)], landingCalloutDur, false, true);
    }

    public void ShowRandomTextCallout() {
        // The duration falls between 0 and 2 s and the 60% chance applies. A new side is chosen
        // only while the idle bubble is hidden; otherwise the current side is kept.
        ShowCallout(randomText[Random.Range(0, randomText.Length)], Random.value * 2f, false, _idleCanvasGroup.alpha == 0f);
    }

    public void ShowFinishLvlCallout() {
        ShowCallout(finishLvlText[0]);
    }

    public void ShowTiredTextCallout(string text = null) {
        // Default lines pass meet true, so they show whenever the bubble isn't fully visible.
        // Given text goes through the untimed overload, which needs both bubbles hidden.
        if (text == null)
            ShowCallout(tiredText[Random.Range(0, tiredText.Length)], tiredCalloutDur, true, true);
        else
            ShowCallout(text);
    }

    public void ShowSadnessTextCallout(string text = null) {
        ShowCallout(text == null ? sadnessText[Random.Range(0, sadnessText.Length)] : text);
    }

    public void ShowHappyTextCallout(string text = null) {
        ShowCallout(text == null ? happyText[Random.Range(0, happyText.Length)] : text);
    }

    public void ShowAmazingTextCallout(string text = null) {
        ShowCallout(text == null ? happyText[Random.Range(0, happyText.Length)] : text);
    }

    public void ShowAmazingTextCallout(Sprite sprite = null, Color color = new Color(), bool forceToShow = false) {
        ShowIdleCallout(0, sprite, color, forceToShow);
    }

    public void ShowIdleCallout(int anim, Sprite sprite = null, Color color = new Color(), bool forceToShow = false) {
        if (sprite != null) {
            idleImage.sprite = sprite;
            // A default Color has every component at 0, alpha included, so a sprite passed without
            // a color is drawn transparent.
            idleImage.color = color;
        } else {
            idleImage.sprite = idleSprites[anim];
            idleImage.color = Color.white;
        }

        // A forced request hides a visible text bubble and waits for the animator to report the
        // state finished before showing the idle bubble. If the text bubble is already hidden, the
        // idle bubble shows at once, even over a visible idle bubble.
        if (forceToShow) {
            if (canvasGroup.alpha > 0f) {
                HideCallout();
                _calloutAnimator.GetBehaviour<AnimatorEvents>().OnStateFinished += OnStateFinished;
                return;
            }
        } else if (_idleCanvasGroup.alpha > 0f || canvasGroup.alpha > 0f) {
            return;
        }

        EnableIdleAnimator();
    }

    private void EnableIdleAnimator() {
        idleCalloutAnimator.SetTrigger(_enableHash);
        StartCoroutine(HideCallout(GetRandomPosition(idleImage.rectTransform, Random.Range(0, 2) == 0 ? -1 : 1)));
    }

    private void OnStateFinished() {
        // The handler unsubscribes first, so each forced request enables the idle bubble once.
        _calloutAnimator.GetBehaviour<AnimatorEvents>().OnStateFinished -= OnStateFinished;
        EnableIdleAnimator();
    }

    private IEnumerator HideCallout(Vector3 pos) {
        // Waits for the fade-in to raise alpha, then follows the player until the bubble fades
        // out.
        yield return new WaitUntil(() => _idleCanvasGroup.alpha > 0f);

        while (_idleCanvasGroup.alpha > 0f) {
            calloutCanvas.position = calloutObject.position + pos * calloutObject.localScale.x;

            yield return null;
        }

        _idleCanvasGroup.alpha = 0f;
    }

    public void HideIdleCallout() {
        // Animator triggers stay set until a transition uses them, so Disable is set only while
        // the idle bubble shows.
        if (_idleCanvasGroup.alpha > 0f) {
            idleCalloutAnimator.SetTrigger(_disableHash);
        }
    }
}
