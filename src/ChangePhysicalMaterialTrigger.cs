/*
 * Swaps the physics material of a set of mesh colliders when an object tagged Blob enters this
 * trigger. The original materials come back when the object leaves on the configured side. Start
 * records each collider's material. Entry applies materialToSet unless some collider already has
 * it, and a static event reports the new material on entry and null on restore. leftSideExit picks
 * the exit side along x (left or right); when verticalCheck is set it picks along y instead (above
 * or below).
 */
using System;
using UnityEngine;

public class ChangePhysicalMaterialTrigger : MonoBehaviour
{
    public PhysicMaterial materialToSet;

    public MeshCollider[] meshToChange;

    public bool leftSideExit;

    public bool verticalCheck;

    private PhysicMaterial[] _defaultMeshMaterial;

    public static event Callback<PhysicMaterial> OnChangePhysicalMaterial;

    private void Start()
    {
        // Parallel to meshToChange; null slots stay null and are skipped by every loop.
        this._defaultMeshMaterial = new PhysicMaterial[this.meshToChange.Length];
        for (int i = 0; i < this.meshToChange.Length; i++)
        {
            if (this.meshToChange[i] != null)
            {
                this._defaultMeshMaterial[i] = this.meshToChange[i].material;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Entry acts only while no collider carries materialToSet, so a repeat entry neither
        // reapplies it nor raises the event again.
        if (other.gameObject.CompareTag("Blob") && this.CanSetMaterial())
        {
            this.SetMaterial();
            if (ChangePhysicalMaterialTrigger.OnChangePhysicalMaterial != null)
            {
                ChangePhysicalMaterialTrigger.OnChangePhysicalMaterial(this.materialToSet);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Blob"))
        {
            // Restoring needs the swapped material in place and the Blob's position past this
            // trigger's position on the exit side. For example, with a horizontal left exit and
            // the trigger at x = 10, leaving at x = 9 restores, while leaving at x = 11 keeps the
            // swapped material.
            if (!this.CanSetMaterial() && this.leftSideExit)
            {
                if (this.verticalCheck ? (other.transform.position.y > base.transform.position.y) : (other.transform.position.x < base.transform.position.x))
                {
                    this.SetDefaultMaterial();
                    return;
                }
            }
            if (!this.CanSetMaterial() && !this.leftSideExit)
            {
                if (this.verticalCheck ? (other.transform.position.y < base.transform.position.y) : (other.transform.position.x > base.transform.position.x))
                {
                    this.SetDefaultMaterial();
                    return;
                }
            }
        }
    }

    private void SetDefaultMaterial()
    {
        for (int i = 0; i < this.meshToChange.Length; i++)
        {
            if (this.meshToChange[i] != null)
            {
                this.meshToChange[i].material = this._defaultMeshMaterial[i];
            }
        }
        if (ChangePhysicalMaterialTrigger.OnChangePhysicalMaterial != null)
        {
            // Null tells listeners the default materials are back.
            ChangePhysicalMaterialTrigger.OnChangePhysicalMaterial(null);
        }
    }

    private void SetMaterial()
    {
        for (int i = 0; i < this.meshToChange.Length; i++)
        {
            if (this.meshToChange[i] != null)
            {
                this.meshToChange[i].material = this.materialToSet;
            }
        }
    }

    /// <summary>
    /// Returns false as soon as any non-null collider's sharedMaterial equals materialToSet,
    /// otherwise true, including for an empty array.
    /// </summary>
    private bool CanSetMaterial()
    {
        for (int i = 0; i < this.meshToChange.Length; i++)
        {
            if (this.meshToChange[i] != null && this.meshToChange[i].sharedMaterial.Equals(this.materialToSet))
            {
                return false;
            }
        }
        return true;
    }
}
