/*
 * OnGamepadEnabled shows the tutorial panel and gives the continue button focus for gamepad
 * navigation, but only once controls are selected and the game is not paused. HideTutorialInfo
 * hides the panel through an animator trigger.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialInfoUI : MonoBehaviour
{
    public Animator panelAnimator;

    public GameObject continueButton;

    public GameObject uiSelector;

    private AudioSource _audioSource;

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    // Use this for initialization
    void Start ()
    {
        // The hide sound comes from the AudioSource on the animator's object, so HideTutorialInfo
        // needs Start to have run first.
        _audioSource = panelAnimator.GetComponent<AudioSource>();
    }

    private void OnGamepadEnabled()
    {
        if (!GameSettingsManager.Instance.IsControlsSelected ||
            GameMenuBehaviour.Instance.Paused)
            return;

        panelAnimator.gameObject.SetActive(true);
        uiSelector.SetActive(true);

        EventSystem.current.SetSelectedGameObject(continueButton);
    }

    public void HideTutorialInfo()
    {
        panelAnimator.SetTrigger("HideTutorial");
        _audioSource.Play();
        uiSelector.SetActive(false);
    }
}
