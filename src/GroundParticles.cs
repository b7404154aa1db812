/*
 * Raises static events when an object tagged Blob enters or leaves this trigger, passing the
 * assigned particles transform on entry and no argument on exit.
 */
using UnityEngine;

public class GroundParticles : MonoBehaviour
{
    public Transform particles;

    public static event Callback<Transform> OnGroundParticleEntered;

    public static event Callback OnGroundParticleExited;

    private void Start()
    {
    }

    /// <summary>
    /// The events are static, so a listener hears every GroundParticles instance and cannot tell on
    /// exit which one was left.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob") && GroundParticles.OnGroundParticleEntered != null)
        {
            GroundParticles.OnGroundParticleEntered(this.particles);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob") && GroundParticles.OnGroundParticleExited != null)
        {
            GroundParticles.OnGroundParticleExited();
        }
    }
}
