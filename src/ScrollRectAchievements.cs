/*
 * Turns off the base snap's free-scroll settling and drag handling, and moves the content
 * vertically back to y 0, ignoring the index and time given.
 */
using DG.Tweening;
using UnityEngine.EventSystems;

public class ScrollRectAchievements : ScrollRectSnap
{
    public override void LateUpdate() { }

    public override void OnEndDrag(PointerEventData eventData) { }

    public override void OnBeginDrag(PointerEventData eventData) { }

    public override void MoveToSelectedItem(int itemIndex, float time, Ease easeType) {
        _content.DOAnchorPosY(0, 0.35f, true).SetEase(easeType);
    }
}
