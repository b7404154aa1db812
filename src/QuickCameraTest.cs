/*
 * Culls objects by camera view. Every QuickTestObject found in Awake is stored with its bounds and
 * deactivated. Then, every frameDelay frames, objects whose bounds touch the camera frustum are
 * activated and the rest are deactivated. Awake runs the first test at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an object with the bounds tested for it. qto is set only for objects whose bounds get
/// refreshed.
/// </summary>
public class BoundsAndObject {
    public Bounds bounds;
    public GameObject gameObject;
    public QuickTestObject qto;

    public BoundsAndObject(Bounds bounds, GameObject gameObject, QuickTestObject qto = null) {
        this.bounds = bounds;
        this.gameObject = gameObject;
        this.qto = qto;
    }
}

public class QuickCameraTest : Updater {
    public int frameDelay = 10;

    public Camera camera;

    int _currentFrameCount;

    List<BoundsAndObject> _testObjects;
    bool _started;

    Plane[] _planes;

    void Awake() {
        _testObjects = new List<BoundsAndObject>();

        // FindObjectsOfType returns only active objects, so objects that are already inactive are
        // never managed.
        QuickTestObject[] qtos = FindObjectsOfType<QuickTestObject>();
        for (int i = 0; i < qtos.Length; i++) {
            // Only objects with FlyingEnemyBehavior keep qto, so only their bounds are refreshed
            // while they are in view.
            if (qtos[i].GetComponent<FlyingEnemyBehavior>()) {
                _testObjects.Add(new BoundsAndObject(qtos[i].Bounds, qtos[i].gameObject, qtos[i]));
            } else {
                _testObjects.Add(new BoundsAndObject(qtos[i].Bounds, qtos[i].gameObject));
            }
            qtos[i].gameObject.SetActive(false);
        }

        _started = true;
        Testing();
    }

    private void OnEnable() {
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    void OnDisable() {
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    public override void UpdateMe() {
        if (!_started) return;

        _currentFrameCount++;
        // With frameDelay 10, Testing runs on every tenth call.
        if (_currentFrameCount >= frameDelay) {
            _currentFrameCount = 0;
            Testing();
        }
    }

    private void Testing() {
        _planes = GeometryUtility.CalculateFrustumPlanes(camera);

        for (int i = 0; i < _testObjects.Count; i++) {
            // An entry whose GameObject has been destroyed compares equal to null and is removed.
            if (!_testObjects[i].Equals(null) && !_testObjects[i].gameObject.Equals(null)) {
                if (GeometryUtility.TestPlanesAABB(_planes, _testObjects[i].bounds)) {
                    if (!_testObjects[i].gameObject.activeInHierarchy) {
                        _testObjects[i].gameObject.SetActive(true);
                        // A newly activated object skips the bounds refresh until the next test.
                        continue;
                    } else {
                        if (_testObjects[i].qto != null) {
                            _testObjects[i].bounds = _testObjects[i].qto.Bounds;
                        }
                    }
                } else {
                    if (_testObjects[i].gameObject.activeInHierarchy) {
                        _testObjects[i].gameObject.SetActive(false);
                    }
                }
            } else {
                _testObjects.RemoveAt(i);
            }
        }
    }

    Plane[] UpdatePlanes() {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);

        for (int j = 0; j < planes.Length; j++) {
            // Raises every plane's distance by 10, unlike the planes Testing uses.
            planes[j].distance += 10f;
        }

        return planes;
    }
}
