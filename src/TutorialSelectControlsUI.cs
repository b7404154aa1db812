/*
 * Tutorial dialog where the player picks buttons, tilt or the new control system. Each choice is
 * stored in GameSettingsManager, swaps in that scheme's expressions, restarts them from the first
 * one and lights only that scheme's glow. Closing is refused until some glow is active.
 */
using UnityEngine;

public class TutorialSelectControlsUI : TutorialUI 
{
    public string[] tiltExpressions;
    public string[] buttonsExpressions;
    public string[] newSystemExpressions;

    public GameObject buttonsGlow, tiltGlow, newSystemGlow;

    public override void OnDisable()
    {
        base.OnDisable();
        // This runs after the base call has reset the index to -1, and only then is
        // GameMenuBehaviour notified.
        GameMenuBehaviour.Instance.OnLevelAfterLoading();
    }

    public void SelectButtons()
    {   
        GameSettingsManager.Instance.SelectButtons();
        UpdateText(buttonsExpressions);
        UpdateGlow(true, false, false);
    }

    public void SelectTilt()
    {           
        GameSettingsManager.Instance.SelectTilt();
        UpdateText(tiltExpressions);
        UpdateGlow(false, true, false);
    }

    public void SelectNewCOntrolSystem()
    {
        GameSettingsManager.Instance.SelectNewControlSystem();        
        UpdateText(newSystemExpressions);
        UpdateGlow(false, false, true);
    }

    private void UpdateText(string[] expressions)
    {
        this.expressions = expressions;
        // Passing through -1 makes the final assignment a change to 0, even when the index was
        // already 0.
        CurrentExpressionIndex = -1;
        CurrentExpressionIndex++;
    }

    private void UpdateGlow(bool buttonSelected, bool tiltSelected, bool newSystemSelected)
    {
        buttonsGlow.SetActive(buttonSelected);
        tiltGlow.SetActive(tiltSelected);
        newSystemGlow.SetActive(newSystemSelected);
    }

    public override void DisableDialog()
    {
        // When no glow is active, no scheme has been chosen, so the current text restarts instead
        // of the dialog closing.
        if (!buttonsGlow.activeSelf && 
            !tiltGlow.activeSelf && 
            !newSystemGlow.activeSelf)
        {
            UpdateText(expressions);
        }        
        else
            base.DisableDialog();
    }
}
