/*
 * Tutorial text dialog whose close request raises OnTutorialTextFinished instead of the base
 * close. Its expression index returns to -1 when it is disabled.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialUI : AnimatedTextUI 
{
    public event Callback OnTutorialTextFinished;    

    public override void OnEnable()
    {
        base.OnEnable();    
    }

    public override void OnDisable()
    {
        base.OnDisable();
        CurrentExpressionIndex = -1;
    }

    public override void DisableDialog()
    {
        // With no subscribers, DisableDialog does nothing.
        if (OnTutorialTextFinished != null)
        {
            OnTutorialTextFinished();
        }
    } 
}
