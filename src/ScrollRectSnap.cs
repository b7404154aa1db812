/*
 * Snaps a horizontal ScrollRect to its content's children: anchored x is tweened to the index
 * times minus the spacing of the first two children. Drags either move one item per swipe or, with
 * nonOneByOneMovement, scroll freely and settle on the nearest item once slow. Subclasses hook
 * OnTweenStarted and OnTweenCompleted and set selectedIndex before base.OnEnable.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler {

    public RectTransform center;
    public float timeToReachPosition = 0.2f;
    public bool nonOneByOneMovement;

    private ScrollRect _scrollRect;
    private int _objectDistance;
    private int _childCount;
    private bool _isStarted;
    private bool _isDragging;

    protected RectTransform _content;
    protected int selectedIndex;

    public int ChildCount {
        get { return _childCount; }
    }

    private bool IsTweening {
        get { return DOTween.IsTweening(_content); }
    }

    public virtual void Awake() {
        _scrollRect = GetComponent<ScrollRect>();
        _content = _scrollRect.content;
    }

    public virtual void OnEnable() {
        // The first placement is left to Start, after the spacing is measured.
        if (_isStarted) {
            MoveToSelectedItem(selectedIndex, 0.35f, Ease.OutQuint);
        }
        // Paired with the removal in OnDisable so only enabled scrollers react to the hide.
        MainMenuManager.OnScrollViewHide += OnScrollViewHide;
    }

    public virtual void OnDisable() {
        MainMenuManager.OnScrollViewHide -= OnScrollViewHide;
        // Subclasses that keep a selection must set selectedIndex again in OnEnable.
        selectedIndex = 0;
    }

    private void OnScrollViewHide() {
        MoveToSelectedItem(0, 0.35f, Ease.InQuart);
    }

    public virtual void MoveToSelectedItem(int itemIndex, float time, Ease easeType = Ease.OutQuint) {
        if (IsTweening) {
            // Killed without completing, so the old tween stops in place and its OnComplete does
            // not run.
            DOTween.Kill(_content, false);
        }

        // With spacing 300, index 2 gives x -600; the true argument snaps to whole units.
        _content.DOAnchorPosX(itemIndex * -_objectDistance, time, true).SetEase(easeType).OnStart(() => OnTweenStarted(itemIndex)).OnComplete(() => OnTweenCompleted(itemIndex));
    }

    public virtual void OnTweenCompleted(int index) { }

    public virtual void OnTweenStarted(int index) { }

    public virtual void Start() {
        UpdateDistance();
        if (!_isStarted) {
            // First placement time grows with the index: index 2 takes 0.3s.
            MoveToSelectedItem(selectedIndex, 0.1f * (selectedIndex + 1), Ease.OutQuart);
            _isStarted = true;
        }
    }

    public virtual void LateUpdate() {
        if (!nonOneByOneMovement) return;

        if (_isDragging) {
            if (Mathf.Abs(_scrollRect.velocity.x) < 250) {
                _scrollRect.velocity = Vector2.zero;
                // Below 250 units per second free scrolling stops and the nearest index is chosen:
                // x -620 with spacing 300 rounds to 2.
                MoveToSelectedItem(Mathf.RoundToInt(Mathf.Abs(_content.anchoredPosition.x)/_objectDistance), timeToReachPosition, Ease.OutQuart);
                _isDragging = false;
            }
        }
    }

    private void UpdateDistance() {
        _childCount = _content.childCount;
        // With fewer than two children the spacing keeps its previous value, 0 at first, so every
        // index maps to x 0.
        if (_childCount < 2) return;
        _objectDistance =
            (int)
            Mathf.Abs(_content.GetChild(1).GetComponent<RectTransform>().anchoredPosition.x -
                      _content.GetChild(0).GetComponent<RectTransform>().anchoredPosition.x);
    }

    public virtual void OnBeginDrag(PointerEventData eventData) {
        if (nonOneByOneMovement && IsTweening) {
            DOTween.Kill(_content, false);
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData) {
        if (nonOneByOneMovement) {
            _isDragging = true;
            return;
        }
        // A horizontal move over 10 units sets the direction: dragging left advances, dragging
        // right goes back, clamped to the ends; smaller moves just re-snap.
        if (eventData.pressPosition.x > eventData.position.x + 10) {
            if (selectedIndex != _childCount - 1) {
                selectedIndex++;
            }
        }
        else if (eventData.pressPosition.x < eventData.position.x - 10) {
            if (selectedIndex != 0) {
                selectedIndex--;
            }
        }

        MoveToSelectedItem(selectedIndex, timeToReachPosition);
    }
}
