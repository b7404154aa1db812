/*
 * Plays a repeating camera zoom with blur and sound. After a random pause of 3 to 7 seconds, and
 * once the Instagram info panel is closed, the camera moves to maxZoom while the blur rises to
 * maxBlurSize, then both return.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraFriendsBehavior : AccelerometrCameraBehavior {
    public float zoomAndBlurDuration = 2f;
    public float maxZoom = -8f;
    public float maxBlurSize = 1.33f;

    private AudioSource _audioSource;
    private BlurOptimized _blur;
    private Sequence _seq;

    public override void Start() {
        base.Start();
        _blur = _camera.GetComponent<BlurOptimized>();
        _audioSource = _camera.GetComponent<AudioSource>();
        StartCoroutine(Zoom());
    }

    private void OnDestroy() {
        if (_seq != null) _seq.Kill();
    }

    private void SetBlurSize(float value) {
        _blur.blurSize = value;
    }

    private IEnumerator Zoom() {
        // The sequence is built once and paused. With auto-kill off, Restart can replay it, and
        // the second yoyo loop reverses the 1 s move, so each run lasts 2 s.
        _seq = DOTween.Sequence()
            .SetAutoKill(false)
            .SetLoops(2, LoopType.Yoyo)
            .Append(_camera.transform.DOLocalMoveZ(maxZoom, 1f))
            .Join(DOTween.To(value => SetBlurSize(value), 0f, maxBlurSize, 1f))
            .SetUpdate(UpdateType.Late)
            .Pause();

        while (true) {

            yield return new WaitForSeconds(Random.Range(3f, 7f));

            while (InstagramAndFriend.Instance.instagramInfo.gameObject.activeSelf)
                yield return new WaitForSeconds(3f);

            _blur.enabled = true;
            _seq.Restart();
            _audioSource.Play();

            yield return _seq.WaitForCompletion();

            // The blur is enabled only while a run plays.
            _blur.enabled = false;
        }
    }
}
