/*
 * Snap scroller of screenshots that makes the settled item's image accept raycasts when a move
 * tween completes, and turns that off again when a drag begins.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectInstagramSelect : ScrollRectSnap {

    private ScreenshotProperties _currentScreenshot;

    public override void OnTweenCompleted(int index) {
        // Children without ScreenshotProperties give null, which the check skips.
        _currentScreenshot = _content.GetChild(index).GetComponent<ScreenshotProperties>();
        if (_currentScreenshot != null) {
            _currentScreenshot.image.raycastTarget = true;
        }
    }

    public override void OnBeginDrag(PointerEventData eventData) {
        // Cleared before the base drag, so a tap on a moving image is not taken as a selection.
        if (_currentScreenshot != null) {
            _currentScreenshot.image.raycastTarget = false;
            _currentScreenshot = null;
        }
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData) {
        base.OnEndDrag(eventData);
    }
}
