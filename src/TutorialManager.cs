/*
 * Shows tutorial dialogs when TutorialTrigger components fire. OnEnable subscribes to each listed
 * trigger and OnDisable unsubscribes. A trigger callback activates the matching tutorial UI at
 * once; after the trigger's delay it activates the animator and waits for the UI's text-finished
 * event to hide the dialog. _currentInfo is shared by these steps, so a later trigger replaces the
 * entry that HideTutorial, SkipButton and DisableTutorialInfo act on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public List<TutorialInfo> tutorInfos = new List<TutorialInfo>();

    public Animator tutorialAnimator;

    private TutorialInfo _currentInfo;

    private AudioSource _audioSource;

    private void OnEnable()
    {
        this._audioSource = this.tutorialAnimator.GetComponent<AudioSource>();
        // tutorInfos must contain an entry whose UI carries TutorialSelectControlsUI. The first
        // such entry's trigger stays active only until controls have been selected.
        TutorialTrigger tutorTrigger = this.tutorInfos.Find((TutorialInfo t) => t.tutorialUI.GetComponent<TutorialSelectControlsUI>()).tutorTrigger;
        if (tutorTrigger)
        {
            tutorTrigger.gameObject.SetActive(!GameSettingsManager.Instance.IsControlsSelected);
        }
        for (int i = 0; i < this.tutorInfos.Count; i++)
        {
            if (this.tutorInfos[i].tutorTrigger != null)
            {
                this.tutorInfos[i].tutorTrigger.OnTutorialTriggerCallback += this.OnTutorialTriggerCallback;
            }
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < this.tutorInfos.Count; i++)
        {
            if (this.tutorInfos[i].tutorTrigger != null)
            {
                this.tutorInfos[i].tutorTrigger.OnTutorialTriggerCallback -= this.OnTutorialTriggerCallback;
            }
        }
    }

    private void OnTutorialTriggerCallback(TutorialTrigger trigger, float delay)
    {
        // The matching entry is found by the trigger that fired; each trigger is expected in
        // tutorInfos.
        this._currentInfo = this.tutorInfos.Find((TutorialInfo t) => object.Equals(t.tutorTrigger, trigger));
        this._currentInfo.tutorialUI.gameObject.SetActive(true);
        // Invoke looks EnableDialog up by name after delay seconds, so the string must match the
        // method name.
        base.Invoke("EnableDialog", delay);
    }

    private void EnableDialog()
    {
        this.tutorialAnimator.gameObject.SetActive(true);
        // Subscribed each time a dialog opens; HideTutorial removes it again, so it never stacks.
        this._currentInfo.tutorialUI.OnTutorialTextFinished += this.HideTutorial;
    }

    public void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Escape))
        {
            return;
        }
        // Until controls are selected, Escape closes the controls-selection dialog expected at
        // tutorInfos[0], instead of hiding the current tutorial.
        if (!GameSettingsManager.Instance.IsControlsSelected)
        {
            this.tutorInfos[0].tutorialUI.GetComponent<TutorialSelectControlsUI>().DisableDialog();
            return;
        }
        if (this.tutorialAnimator.gameObject.activeSelf)
        {
            this.HideTutorial();
        }
    }

    public void SkipButton()
    {
        this._currentInfo.tutorialUI.CurrentExpressionIndex++;
    }

    public void HideTutorial()
    {
        this._currentInfo.tutorialUI.OnTutorialTextFinished -= this.HideTutorial;
        this._audioSource.Play();
        this.tutorialAnimator.SetTrigger("HideTutorial");
        // Deactivates the tutorial UI after the length of whatever state layer 0 is in when the
        // trigger is set.
        base.Invoke("DisableTutorialInfo", this.tutorialAnimator.GetCurrentAnimatorStateInfo(0).length);
    }

    private void DisableTutorialInfo()
    {
        this._currentInfo.tutorialUI.gameObject.SetActive(false);
    }
}
