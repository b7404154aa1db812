/*
 * Reports itself to subscribers, with a delay, when a Blob-tagged object enters or the linked owl
 * is pressed. A Blob entry passes the configured delay and disables the BoxCollider, so it fires
 * once. An owl press passes zero and can repeat while the component is enabled.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    public float delay;
    public TutorialOwl owl;

    public event Callback<TutorialTrigger, float> OnTutorialTriggerCallback;

    private void OnEnable()
    {
        if (owl != null) owl.OnOwlPressed += OnOwlPressed;
    }

    private void OnDisable()
    {
        if (owl != null) owl.OnOwlPressed -= OnOwlPressed;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            this.OnOwlPressed(this.delay);
            base.GetComponent<BoxCollider>().enabled = false;
        }
    }

    private void OnOwlPressed(float delay)
    {
        if (this.OnTutorialTriggerCallback != null)
        {
            this.OnTutorialTriggerCallback(this, delay);
        }
    }

    /// <summary>
    /// Parameterless overload that matches the owl's event and forwards a zero delay.
    /// </summary>
    private void OnOwlPressed()
    {
        this.OnOwlPressed(0f);
    }
}
