/*
 * On a "Blob" entry, either raises the zoom-enter event at once, or, when a zoom target is set,
 * schedules BeginZoom after zoomDelay seconds. ZoomProperty carries the target, timing, field of
 * view and tap-skip flag to subscribers. Exits raise the exit event only for zones without a
 * target, so leaving never ends a targeted zoom.
 */
using UnityEngine;

[System.Serializable]
public class ZoomProperty
{
    public GameObject zoomTarget;
    public float zoomTime;
    public float zoomSpeed;

    /// <summary>
    /// Inspector slider bounds for the field of view.
    /// </summary>
    [Range(50, 113)] 
    public int zoomFOV = 50;

    public bool canSkipByTap = true;
}

public class CameraZoomTrigger : MonoBehaviour {

    public bool hideControls;
    public bool showDarkLines;
    public float zoomDelay;

    public ZoomProperty zoomProperties;

    public bool disableAfterEnd = true;

    public static event Callback<ZoomProperty> OnZoomTriggerEnter;
    public static event Callback OnZoomTriggerExit;
    public static event Callback OnHideControls;
    public static event Callback OnShowDarkLines;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Blob"))
        {
            if (zoomProperties.zoomTarget != null)
            {
                // Invoke finds the method by its name string, so BeginZoom must keep this exact
                // name.
                Invoke("BeginZoom", zoomDelay);
            }
            else
            {
                if (OnZoomTriggerEnter != null) OnZoomTriggerEnter(zoomProperties);
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (zoomProperties.zoomTarget != null)
            return;

        if (other.CompareTag("Blob"))
        {
           if(OnZoomTriggerExit != null) OnZoomTriggerExit();
        }
    }

    private void BeginZoom()
    {
        // Raises the optional hide-controls and dark-lines events, updates controls through
        // WorldHandle, then sends the zoom. With disableAfterEnd set, the trigger deactivates
        // itself, so it fires only once.
        if (hideControls && OnHideControls != null) OnHideControls();
        if (showDarkLines && OnShowDarkLines != null) OnShowDarkLines();
        WorldHandle.Instance.UpdateControls(true);
        if (OnZoomTriggerEnter != null) OnZoomTriggerEnter(zoomProperties);
        if(disableAfterEnd)
            gameObject.SetActive(false);
    }
}
