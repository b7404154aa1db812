/*
 * Switches between the options root and its sound, controls and language submenus through Animator
 * triggers. Opening a submenu sets isViewChanged and rewires the return button. The button's first
 * persistent listener is turned off, and a runtime ShowOptionsMenu listener takes its place, so
 * the button goes back to the options root. ShowOptionsMenu undoes both steps. MainMenuManager
 * reads isViewChanged to decide what Escape does.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsMenuManager : MonoBehaviour
{
   public Button returnButton;
    
   [HideInInspector]
   public bool isViewChanged;

   Animator _optionsAnimator;
    
   int _showOptionsMenuHash = Animator.StringToHash("OptionsMenu");
   int _showSoundMenuHash = Animator.StringToHash("SoundMenu");
   int _showControlsMenuHash = Animator.StringToHash("ControlsMenu");
   int _showlanguageMenuHash = Animator.StringToHash("LanguagesMenu");
    
    void Start()
    {
        _optionsAnimator = GetComponent<Animator>();
    }

    public void ShowSoundMenu()
    {
        _optionsAnimator.SetTrigger(_showSoundMenuHash);
        ChangeButtonEvent();
    }

    public void ShowControlsMenu()
    {
        _optionsAnimator.SetTrigger(_showControlsMenuHash);
        ChangeButtonEvent();
    }

    public void ShowLanguagesMenu()
    {
        _optionsAnimator.SetTrigger(_showlanguageMenuHash);
        ChangeButtonEvent();
    }

    public void ShowOptionsMenu()
    {
        _optionsAnimator.SetTrigger(_showOptionsMenuHash);
        isViewChanged = false;
        returnButton.onClick.RemoveListener(ShowOptionsMenu);
        // Index 0 assumes the return button has at least one persistent listener set in the
        // Inspector.
        returnButton.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.RuntimeOnly);
    }

    void ChangeButtonEvent()
    {
        isViewChanged = true;
        returnButton.onClick.SetPersistentListenerState(0, UnityEngine.Events.UnityEventCallState.Off);
        returnButton.onClick.AddListener(ShowOptionsMenu);
    }

    /// <summary>
    /// Unlocks all chapters, levels, friends and characters, and sets the star total to 75.
    /// </summary>
    public void UnlockAll()
    {
        ChaptersController.Instance.UnlockAllChapters();
        LevelsController.Instance.UnlockAllLevels();
        MyFriendsManager.Instance.UnlockAllNPC();
        CharacterSelectController.Instance.UnlockAllCharacters();
        GameSettingsManager.Instance.TotalStars = 75;
    }
}
