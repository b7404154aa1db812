/*
 * Opens a configured social or web link from UI buttons; the shared coroutine handle blocks any
 * further request until one second after the last link opened.
 */
using System.Collections;
using UnityEngine;

public class AboutUs : MonoBehaviour {

    public string facebookURL;
    public string twitterURL;
    public string instagramURL;
    public string webSiteURL;

    private IEnumerator _openURL;

    public void RedirectToFacebook () {
        OpenSite(facebookURL);
    }

    public void RedirectToTwitter () {
        OpenSite(twitterURL);
    }

    public void RedirectToWebSite () {
        OpenSite(webSiteURL);
    }

    public void RedirectToInstagram () {
        OpenSite(instagramURL);
    }

    /// <summary>
    /// While _openURL is non-null every call is dropped, so a quick double tap opens only one page.
    /// </summary>
    private void OpenSite ( string url ) {
        if ( _openURL == null ) {
            _openURL = OpenURL(url);
            StartCoroutine(_openURL);
        }
    }

    private IEnumerator OpenURL ( string url ) {
        Application.OpenURL(url);
        yield return new WaitForSeconds(1f);
        _openURL = null;
    }

}
