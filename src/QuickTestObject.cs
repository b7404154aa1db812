/*
 * Computes an object's world-space bounds from its child renderers, or, for particle effects, from
 * a collider or from path points. It runs in edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class QuickTestObject : MonoBehaviour {
    #region Properties
    public Bounds Bounds {
        get {
            return GetMaxBounds();
        }
    }
    #endregion

    public Rect GetRect() {
        Bounds bounds = GetMaxBounds();

        // The rectangle is centred on the transform position, not on the bounds centre.
        return new Rect(transform.position.x - bounds.extents.x, transform.position.y - bounds.extents.y, bounds.size.x, bounds.size.y);
    }

    public Bounds GetMaxBounds() {
        Renderer[] allRenderers = GetComponentsInChildren<Renderer>(true);

        // Needs at least one renderer. A particle renderer with neither a collider nor a
        // TestParticleFollower falls through to the renderer union.
        if (allRenderers[0].GetComponent<ParticleSystem>()) {
            if (allRenderers[0].GetComponentInParent<Collider>()) {
                return allRenderers[0].GetComponentInParent<Collider>().bounds;
            } else if (allRenderers[0].GetComponent<TestParticleFollower>()) {
                TestParticleFollower tpf = allRenderers[0].GetComponent<TestParticleFollower>();
                Bounds parBounds = new Bounds(tpf.pathPoints[0].position, Vector3.zero);

                for (int i = 0; i < tpf.pathPoints.Length; i++) {
                    parBounds.Encapsulate(tpf.pathPoints[i].position);
                }
                return parBounds;
            }
        }

        // Starting at the first renderer's centre keeps that point inside the result even when
        // that renderer is inactive.
        Bounds allBounds = new Bounds(allRenderers[0].bounds.center, Vector3.zero);
        for (int i = 0; i < allRenderers.Length; i++) {
            if (allRenderers[i].gameObject.activeInHierarchy)
                allBounds.Encapsulate(allRenderers[i].bounds);
        }

        return allBounds;
    }
}
