/*
 * Snap scroller that reports each move's target index through the static OnUpdateView event as its
 * tween starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectFriendSelect : ScrollRectSnap
{
    public static event Callback<int> OnUpdateView;

    public override void OnTweenStarted(int index) {
        if (OnUpdateView != null) {
            OnUpdateView(index);
		}
    }
}
