/*
 * Each UI click the game menu reports with true restarts a countdown. After autoRatationTime
 * seconds pass with no such click, it calls WorldHandle.Instance.UpdateControls(true). A click
 * reported with false cancels the countdown.
 */
using System.Collections;
using UnityEngine;

public class AutoRotationManager : MonoBehaviour {

    public float autoRatationTime = 5f;

    private float _lastTimePresed;

    private IEnumerator _autoRotationEnumerator;

    private void OnEnable () {
        GameMenuBehaviour.OnUIWasClicked += OnResetTimer;
        _autoRotationEnumerator = RunAutoRotationSystem();
    }

    private void OnDisable () {
        GameMenuBehaviour.OnUIWasClicked -= OnResetTimer;
    }

    void OnResetTimer ( bool reset ) {
        if ( reset ) {
            _lastTimePresed = Time.realtimeSinceStartup;
            if ( _autoRotationEnumerator != null ) {
                StopCoroutine(_autoRotationEnumerator);
            }
            _autoRotationEnumerator = RunAutoRotationSystem();
            StartCoroutine(_autoRotationEnumerator);
        } else {
            if ( _autoRotationEnumerator != null ) {
                StopCoroutine(_autoRotationEnumerator);
            }
        }
    }

    private IEnumerator RunAutoRotationSystem () {
        // Real time is used, so the countdown keeps running while Time.timeScale is zero, such as
        // during a pause.
        while ( Time.realtimeSinceStartup < _lastTimePresed + autoRatationTime ) {
            yield return null;
        }
        WorldHandle.Instance.UpdateControls(true);
        _autoRotationEnumerator = null;
    }
}
