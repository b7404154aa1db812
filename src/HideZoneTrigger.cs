/*
 * Fades the materials of one mesh renderer to alphaPercentage while a Blob-tagged object is inside
 * the trigger, and back to full opacity when it leaves. The materials array is read once in Start.
 * Each fade first kills any tween still running on a material, so enter and exit fades never run
 * at once.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class HideZoneTrigger : MonoBehaviour
{
    public MeshRenderer mesh;

    private Material[] _terrainMaterials;

    [Range(0f, 1f)]
    public float alphaPercentage = 0.5f;

    public float fadeDuration = 1f;

    private void Start()
    {
        this._terrainMaterials = this.mesh.materials;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            this.StartFading(this.alphaPercentage);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            this.StartFading(1f);
        }
    }

    private void StartFading(float alpha)
    {
        if (this._terrainMaterials == null || this._terrainMaterials.Length == 0)
        {
            return;
        }
        for (int i = 0; i < this._terrainMaterials.Length; i++)
        {
            if (DOTween.IsTweening(this._terrainMaterials[i]))
            {
                this._terrainMaterials[i].DOKill(false);
            }
            // Each fade is linear over fadeDuration and starts from the current alpha. Exiting
            // halfway through a 1-second fade from 1 to 0.5 therefore fades from about 0.75 back
            // to 1, over a full second.
            this._terrainMaterials[i].DOFade(alpha, this.fadeDuration).SetEase(Ease.Linear);
        }
    }
}
