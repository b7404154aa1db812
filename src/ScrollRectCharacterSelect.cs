/*
 * Snap scroller for character cards that starts on CharacterSelectController's current character
 * and passes indices to the static OnUpdateView callback when a drag begins, before each button
 * move, and when a move tween starts.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectCharacterSelect : ScrollRectSnap {

    public static Callback<int> OnUpdateView;

    public override void OnEnable() {
        // FindIndex gives -1 when no active card has the current character type.
        selectedIndex = Array.FindIndex(_content.GetComponentsInChildren<CharacterUI>(),
                                       ch => ch.GetComponent<CharacterUI>().characterType ==
                                             CharacterSelectController.Instance.CurrentCharacter);
        base.OnEnable();
    }

    public override void OnTweenStarted(int index) {
        if (OnUpdateView != null) {
            OnUpdateView(index);
        }
    }

    /// <summary>
    /// The base is not called, so its tween kill for nonOneByOneMovement does not run here.
    /// </summary>
    public override void OnBeginDrag(PointerEventData eventData) {
        if (OnUpdateView != null) {
            OnUpdateView(selectedIndex);
		}
    }

    public void ScrollToLeft() {
		// The index passed before the change is the one being left; OnTweenStarted then reports
		// the new one.
		if (selectedIndex > 0) {
            if (OnUpdateView != null) {
                OnUpdateView(selectedIndex);
            }
            selectedIndex--;
            MoveToSelectedItem(selectedIndex, timeToReachPosition, Ease.OutQuint);
        }
    }

    public void ScrollToRight() {
		if (selectedIndex < ChildCount - 1) {
            if (OnUpdateView != null) {
                OnUpdateView(selectedIndex);
            }
            selectedIndex++;
            MoveToSelectedItem(selectedIndex, timeToReachPosition, Ease.OutQuint);
        }
    }
}
