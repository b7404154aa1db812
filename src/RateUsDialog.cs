/*
 * Shows a rate prompt by activating the animator reached through dialogAnimatorEvents, records the
 * player's choice in GameSettingsManager.IsAppRated, and hides the prompt with the animator's hide
 * trigger. Choosing to rate opens the store page instead of hiding; the hide comes when the app
 * resumes, through OnApplicationPause.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class RateUsDialog : MonoBehaviour {

	public AnimatorEventsManager dialogAnimatorEvents;

	private Animator _dialogAnimator;

	private int _hideDialogHash = Animator.StringToHash("HideTutorial");

	private void OnBeginAnimateText() {
		// Removes itself, so it handles one text-animation event per showing.
		dialogAnimatorEvents.OnBeginAnimateText -= OnBeginAnimateText;
	}

	private void ShowRateUsPopup() {
		dialogAnimatorEvents.OnBeginAnimateText += OnBeginAnimateText;
		_dialogAnimator = dialogAnimatorEvents.GetComponent<Animator>();
		_dialogAnimator.gameObject.SetActive(true);
	}

	public void RateUs() {
		if (!GameSettingsManager.Instance.IsAppRated) {
			GameSettingsManager.Instance.IsAppRated = true;
			IOSNativeUtility.RedirectToAppStoreRatingPage();
		}
	}

	public void DontRate() {
		if (!GameSettingsManager.Instance.IsAppRated) {
			GameSettingsManager.Instance.IsAppRated = true;
			DisableDialog();
		}
	}

	public void Later() {
		DisableDialog();
	}

	private void OnApplicationPause(bool pause) {
		// _dialogAnimator is set only in ShowRateUsPopup, so pauses before the prompt is shown are
		// ignored.
		if (_dialogAnimator == null) return;
		if (!pause && GameSettingsManager.Instance.IsAppRated) {
			StartCoroutine(DisableDialogWithDelay());
		}
	}

	private void DisableDialog() {
		_dialogAnimator.SetTrigger(_hideDialogHash);
	}

	private IEnumerator DisableDialogWithDelay() {
		// Realtime wait, so the delay still passes when Time.timeScale is 0.
		yield return new WaitForSecondsRealtime(1f);
		DisableDialog();
	}
}
