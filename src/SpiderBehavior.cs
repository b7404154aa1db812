/*
 * Points the spider's child BlobEyes at a Blob-tagged collider while it is inside this trigger and
 * clears the target when it leaves. The eyes are looked up once, in Start.
 */
using UnityEngine;

public class SpiderBehavior : MonoBehaviour
{
    private BlobEyes _blobEyes;

    private void Start()
    {
        _blobEyes = GetComponentInChildren<BlobEyes>();
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            _blobEyes.targetObject = other.transform;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            _blobEyes.targetObject = null;
        }
    }
}
