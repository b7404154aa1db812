/*
 * Tints two images toward randomly chosen colours, endlessly.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MushroomEffectUI : MonoBehaviour
{
    public Image leftImage;
    public Image rightImage;
    /// <summary>
    /// Random.Range with integers excludes the upper bound, so every index from 0 to Length - 1 can
    /// be picked.
    /// </summary>
    public Color[] colors = new Color[5];
    public float duration = 2.0f; 

    Tweener _leftTweener;
    Tweener _rightTweener;

    void OnEnable()
    {
        UpdateView();
    }

    void OnDisable()
    {
        // Needed because SetAutoKill(false) keeps the tweens alive after they complete.
        _leftTweener.Kill();
        _rightTweener.Kill();
    }

    void UpdateView()
    {
        // Tweens are kept alive and restarted with a new end colour on each completion, looping
        // until the UI is disabled.
        Color endColor = colors[Random.Range(0, colors.Length)];
        
        _leftTweener = leftImage.DOColor(endColor, duration).SetAutoKill(false).OnComplete(
            () =>
            {
                endColor = colors[Random.Range(0, colors.Length)];

                // A duration of -1 keeps the tween's existing duration.
                _leftTweener.ChangeEndValue(endColor, -1, false).Restart();
            }
            );

        // This closure captures the same endColor variable that the left callback reassigns, so
        // the right image restarts toward whatever colour the left one last picked.
        _rightTweener = rightImage.DOColor(endColor, duration).SetAutoKill(false).OnComplete(
            () =>
            {
                _rightTweener.ChangeEndValue(endColor, -1, false).Restart();
            }
            );
    }
}
