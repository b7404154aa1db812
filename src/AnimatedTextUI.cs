/*
 * Types localized lines out one by one on a UI Text with a DOTween text tween. Each
 * OnBeginAnimateText event from the linked AnimatorEventsManager increments
 * CurrentExpressionIndex, and the setter decides what that step does. If a line is still typing,
 * the step finishes it. Past the last line it calls DisableDialog. Otherwise it starts the next
 * line.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AnimatedTextUI : MonoBehaviour
{
    public Text textComponent;
    public AnimatorEventsManager animatorEventsManager;
    public string[] expressions;
    public float charDuration = 0.01f;
    [HideInInspector]
    public string additionalString = string.Empty;

    /// <summary>
    /// -1 means no line has been shown yet, so the first increment moves to index 0.
    /// </summary>
    private int _currentExpressionIndex = -1;
    public bool IsTextAnimating
    {
        get { return DOTween.IsTweening(textComponent); }
    }

    public int CurrentExpressionIndex
    {
        get
        {
            return _currentExpressionIndex;
        }
        set
        {
            // Setting -1 only resets the index and never starts or stops a tween.
            if (value == -1)
            {
                _currentExpressionIndex = value;
                return;
            }
            // While a line is still typing, an advance request completes it instantly and leaves
            // the index unchanged, so the next request moves on.
            if (IsTextAnimating)
            {
                StopAnimatingText();
                return;
            }
            // Past the last line the index is not stored, so it stays on the final expression
            // while DisableDialog runs.
            if(value == expressions.Length)
            {
                DisableDialog();
                return;
            }
            if (_currentExpressionIndex != value )
            {
                _currentExpressionIndex = value;

                if (_currentExpressionIndex >= 0)
                {
                    AnimateText(LocalizationManager.Instance.LocalizedText(expressions[_currentExpressionIndex]), additionalString);
                }
            }
        }
    }

    public virtual void OnEnable()
    {
        textComponent.text = string.Empty;
        if (animatorEventsManager != null)
        {
            animatorEventsManager.OnBeginAnimateText += OnBeginAnimateText;
        }
    }

    public virtual void OnDisable()
    {
        if (animatorEventsManager != null)
        {
            animatorEventsManager.OnBeginAnimateText -= OnBeginAnimateText;
        }
    }

    void OnBeginAnimateText()
    {
        CurrentExpressionIndex++;
    }

    public virtual void AnimateText(string text, string additionalText = "")
    {
        textComponent.text = string.Empty;
        // The additional string is localized separately and appended to the already localized
        // line.
        string animatedText = text + LocalizationManager.Instance.LocalizedText(additionalText);
        // Duration grows with length, e.g. 0.01 s × 50 characters = 0.5 s. The true flag makes the
        // tween ignore Time.timeScale, so text still types while the game is paused.
        textComponent.DOText(animatedText, charDuration * animatedText.Length).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, true).OnComplete(() =>
        {
            textComponent.text = animatedText;
        });
    }

    public void StopAnimatingText()
    {
        // Passing true completes the tween before killing it, so the full text is shown at once.
        textComponent.DOKill(true);
    }

    public virtual void DisableDialog()
    {

    }
}
