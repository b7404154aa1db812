/*
 * Lowers a spider on its hinge joint with DOTween when trigger reports an entry, then leaves it
 * bobbing without end. Awake measures the drop as the vertical gap between the hinge object and
 * middlePoint, then places the hinge object at half the connected anchor's y. PullDownSpider
 * unsubscribes itself on its first call. It then drops the spider by that gap, brings it back to
 * local y 0, and starts an endless linear yoyo between 0 and moveDistance. Disabling pauses the
 * tweens on the hinge transform, and enabling resumes them.
 */
using UnityEngine;
using DG.Tweening;

public class SpiderMovement : MonoBehaviour
{
    public float moveDownDuration = 5f;
    public float movingDuration = 5f;
    public float moveDistance = 5f;

    public TriggerReciever trigger;

    private HingeJoint _hingeJoint;
    public Transform middlePoint;

    private float _distance;

    private void Awake()
    {
        _hingeJoint = GetComponentInChildren<HingeJoint>();

        // The gap is measured before the hinge object is moved on the next line.
        _distance = Mathf.Abs(_hingeJoint.transform.localPosition.y - middlePoint.localPosition.y);

        _hingeJoint.transform.localPosition = Vector3.up * _hingeJoint.connectedAnchor.y * 0.5f;
    }

    private void PullDownSpider()
    {
        trigger.OnTriggerEntered -= PullDownSpider;

        var originalSequence = DG.Tweening.DOTween.Sequence();

        // The target is fixed when the sequence is built, as the current local y minus _distance.
        // Example: at local y 2 with _distance 3, the spider moves to -1, waits one second first,
        // and overshoots slightly with OutBack.
        originalSequence.Append(_hingeJoint.transform.DOLocalMoveY(_hingeJoint.transform.localPosition.y - _distance, moveDownDuration).SetEase(DG.Tweening.Ease.OutBack).SetDelay(1f));

        // The bobbing tween is created only when this return step completes, so it starts from
        // local y 0.
        originalSequence.Append(_hingeJoint.transform.DOLocalMoveY(0f, moveDownDuration).SetEase(DG.Tweening.Ease.OutBack).SetDelay(1f).OnComplete(() =>
        {
            // SetLoops(-1) with Yoyo repeats forever, moving up to moveDistance and back down.
            _hingeJoint.transform.DOLocalMoveY(moveDistance, movingDuration).SetEase(DG.Tweening
                .Ease.Linear).SetDelay(1f).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
        }));

        originalSequence.Play();
    }

    private void OnEnable()
    {
        trigger.OnTriggerEntered += PullDownSpider;

        // The check avoids calling play or pause on a transform that has no tweens.
        if(DG.Tweening.DOTween.IsTweening(_hingeJoint.transform))
        {
            _hingeJoint.transform.DOPlay();
        }
    }

    private void OnDisable()
    {
        trigger.OnTriggerEntered -= PullDownSpider;

        if(DG.Tweening.DOTween.IsTweening(_hingeJoint.transform))
        {
            _hingeJoint.transform.DOPause();
        }
    }
}
