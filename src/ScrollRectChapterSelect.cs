/*
 * Snap scroller for chapter cards that starts on the current chapter, moves one card per arrow
 * button, and fades the left and right arrow images to show which way movement is possible. Button
 * presses and drag ends raise OnDragging with the index before the move and OnStopDragging with
 * the index after it; enabling raises only OnStopDragging.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectChapterSelect : ScrollRectSnap {

    public Image leftButton;
    public Image rightButton;
    public float dafultButtonAlpha = 0.5f;

    private ChapterUI[] _chapters;

    public static event Callback<int> OnStopDragging;
    public static event Callback<int> OnDragging;

    public override void Awake() {
        base.Awake();
        _chapters = _content.GetComponentsInChildren<ChapterUI>();
    }

    public override void OnEnable() {
        // FindIndex gives -1 when no card matches CurrentChapterIndex. It is set here because the
        // base OnDisable resets selectedIndex to 0 and base.OnEnable moves to it.
        selectedIndex = Array.FindIndex(_chapters, chapter => (int)chapter.chapterIndex == ChaptersController.Instance.CurrentChapterIndex);
        // On an end card the arrow pointing inward fades to the default alpha at once, while
        // OnTweenStarted fades the other arrow to 0.
        if (selectedIndex == 0) {
            DoButtonFade(rightButton, dafultButtonAlpha, 0.1f);
        }
        else if (selectedIndex == ChildCount - 1) {
            DoButtonFade(leftButton, dafultButtonAlpha, 0.1f);
        }
        base.OnEnable();
        if (OnStopDragging != null) {
            OnStopDragging(selectedIndex);
        }
    }

    public void SeletToRight() {
        ScrollToElementByButton(false);
    }

    public void SeletToLeft() {
        ScrollToElementByButton(true);
    }

    public override void OnTweenStarted(int index) {
        // Middle cards show both arrows, and alpha 0 marks a hidden one, so only hidden arrows
        // fade back in. Index 0 hides the left arrow and the last index the right; with one card
        // both hide.
        if (index != 0 && index != ChildCount - 1) {
            if (leftButton.color.a == 0) {
                DoButtonFade(leftButton, dafultButtonAlpha);
            }
            if (rightButton.color.a == 0) {
                DoButtonFade(rightButton, dafultButtonAlpha);
            }
        }
        else {
            if (index == 0) {
                if (leftButton.color.a != 0) {
                    DoButtonFade(leftButton, 0);
                }
            }
            if (index == ChildCount - 1) {
                if (rightButton.color.a != 0) {
                    DoButtonFade(rightButton, 0);
                }
            }
        }
    }

    /// <summary>
    /// Fades take 0.5s unless a time is given, as with the 0.1s used when enabling.
    /// </summary>
    private void DoButtonFade(Image image, float value, float time = 0.5f) {
        image.DOFade(value, time).SetEase(Ease.Linear);
    }

    private void ScrollToElementByButton(bool left) {
        if (OnDragging != null) {
            OnDragging(selectedIndex);
        }

        // Clamped at both ends: a left press on card 0 leaves selectedIndex at 0 but still tweens
        // and raises both events.
        if (left && selectedIndex != 0) {
            selectedIndex--;
        }
        else if (!left && selectedIndex != ChildCount - 1) {
            selectedIndex++;
        }

        MoveToSelectedItem(selectedIndex, timeToReachPosition, Ease.OutQuint);

        if (OnStopDragging != null) {
            OnStopDragging(selectedIndex);
        }
    }

    /// <summary>
    /// The base drag logic may change selectedIndex between these two notifications.
    /// </summary>
    public override void OnEndDrag(PointerEventData eventData) {
        if (OnDragging != null) {
            OnDragging(selectedIndex);
        }

        base.OnEndDrag(eventData);

        if (OnStopDragging != null) {
            OnStopDragging(selectedIndex);
        }
    }
}
