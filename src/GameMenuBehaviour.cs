/*
 * Runs the in-level HUD: the play timer, collectible counters, mission popups, pause and options
 * menus, the screenshot menu and the level-complete screen. OnEnable subscribes to events from
 * gameplay objects and OnDisable removes them, while UI buttons are relayed outward through static
 * events. The GUI animator's current state tag decides what Escape does, and Paused drives
 * Time.timeScale. A coroutine timer starts when the start panel deactivates and feeds the journey
 * duration to the statistics. Finishing the level stops coroutines, blocks movement input and
 * shows the level-complete menu five seconds later; leaving goes through the loading screen.
 */
using System;
using System.Collections;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameMenuBehaviour : Updater
{
#region EXTERNAL VARIABLES
    public Text timerText;
    /// <summary>
    /// Whole seconds counted by Timer, one per second of scaled time, so it does not advance while
    /// timeScale is 0.
    /// </summary>
    protected float totalTime;
    public Text tHinkaliCount;
    public Text tBugsCount;
    public GameObject missionCompleted;
    public Text missionText;
    public GameObject loadingScreen;
    public GameObject instagramButton;
    public AudioClip missionCompletedSound;
    public AudioClip levelCompleteSound;
    public AudioClip instaShot;
    public GameObject buttonsInput;
    public GameObject accelerometerInput;
    public GameObject newControlSystemInput;
    public CandyObjectUI[] candyImages;
#endregion

#region INTERNAL VARIABLES
    /// <summary>
    /// Set only by the first Awake; a later instance leaves it pointing at the first.
    /// </summary>
    public static GameMenuBehaviour Instance { get; private set; }

    private static bool _isStarted = false;
    private bool _paused;
    private Animator _guiAnimator;
    private AudioSource _audioSource;
    private Canvas _mainCanvas;
    //Animator hash
    int _showCutSceneHash = Animator.StringToHash("ShowCutScene");
    int _hideCutSceneHash = Animator.StringToHash("HideCutScene");
    int _hideControlsHash = Animator.StringToHash("HideHUD");
    int _hittedHash = Animator.StringToHash("Hitted");
    int _mushroomEffectHash = Animator.StringToHash("MushroomEffect");
    int _showPauseHash = Animator.StringToHash("ShowPause");
    int _hidePauseHash = Animator.StringToHash("HidePause");
    /// <summary>
    /// These four are state tags, not animator parameters: UpdateMe compares them with tagHash on
    /// layer 0 to tell which menu is showing.
    /// </summary>
    int _instagramTagHash = Animator.StringToHash("InstagramMenu");
    int _pauseTagHash = Animator.StringToHash("PauseMenu");
    int _optionTagHash = Animator.StringToHash("OptionsMenu");
    int _levelCompleteTagHash = Animator.StringToHash("LvlCompleteMenu");
    /// <summary>
    /// Stays non-null once started, even after StopAllCoroutines, so IsLevelStarted stays true for
    /// the rest of the level.
    /// </summary>
    private IEnumerator _timer; //coroutine for timer
    /// <summary>
    /// Stays false if no hinkali change arrives during the level, which unlocks an achievement in
    /// OnLevelFinish.
    /// </summary>
    private bool _isDumplingCountChanged;
    private bool _rotateToRight;
    private bool _rotateToLeft;
    /// <summary>
    /// Picture settings of the Instagram trigger currently entered, null after leaving it;
    /// TakeScreenshot passes it on as is.
    /// </summary>
    private PictureProperties _properties;
    /// <summary>
    /// Replaced by OnChapterUnlocked, so both menu exits may lead to a story scene instead.
    /// </summary>
    private string _returnSceneName = "MainMenu"; //return scene name from game

#region PROPERTIES
    /// <summary>
    /// Assigning the current value does nothing. Only unpausing raises OnPaused (false) here and
    /// reapplies the control scheme from settings; EnablePauseMenu raises OnPaused (true) itself.
    /// The scale is set to exactly 0 or 1, overriding any slow-motion from ChangeTimeScale.
    /// </summary>
    public bool Paused
    {
        get { return _paused; }
        set
        {
            if (_paused != value)
            {
                _paused = value;
                if (!_paused)
                {
                    if (OnPaused != null) OnPaused(false);
                    UpdateControls();
                }
                Time.timeScale = _paused ? 0 : 1;
            }
        }
    }
    public bool IsCutScene { get; set; }
    public bool IsLevelCompleted { get; set; }
    public bool IsLevelStarted { get { return _timer != null; } }
    public int CurrentChapterIndex { get; private set; }
    public int CurrentLevelIndex { get; private set; }

    /// <summary>
    /// Ignored after the level is complete. Events fire only on a change, and OnUIWasClicked gets
    /// the inverse: pressing sends false, releasing sends true.
    /// </summary>
    public bool RotateToRightValue
    {
        get { return _rotateToRight; }
        set
        {
            if (IsLevelCompleted) return;

            if (_rotateToRight != value)
            {
                _rotateToRight = value;
                if (OnUIWasClicked != null) OnUIWasClicked(!_rotateToRight);
                if (ToTheRightCallback != null) ToTheRightCallback(_rotateToRight);
            }
        }
    }

    /// <summary>
    /// Same rules as RotateToRightValue, for the left direction and its own callback.
    /// </summary>
    public bool RotateToLeftValue
    {
        get { return _rotateToLeft; }
        set
        {
            if (IsLevelCompleted) return;

            if (_rotateToLeft != value)
            {
                _rotateToLeft = value;
                if (OnUIWasClicked != null) OnUIWasClicked(!_rotateToLeft);
                if (ToTheLeftCallback != null) ToTheLeftCallback(_rotateToLeft);
            }
        }
    }
#endregion

#region EVENT HANDLERS
    /// <summary>
    /// Static events, so listeners subscribe without a reference to the HUD; each must unsubscribe
    /// itself.
    /// </summary>
    public static event Callback OnButtonJumpPressed;
    public static event Callback<bool> ToTheRightCallback;
    public static event Callback<bool> ToTheLeftCallback;
    public static event Callback<bool> OnUIWasClicked; //Telling other observers that UI button was clicked
    public static event Callback<bool> OnPaused;
    public static event Callback OnCutSceneTapSubmitted;
    public static event Callback OnGameEnd;
#endregion
#endregion

#region UNITY EVENTS
    /// <summary>
    /// The chapter and level indices are captured once here, so BackToMainMenu judges the level
    /// being played. Awake needs a QuickCameraTest in the scene for the canvas camera.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        Paused = false;
        _guiAnimator = GetComponent<Animator>();
        _mainCanvas = GetComponent<Canvas>();
        _audioSource = GetComponent<AudioSource>();
        _mainCanvas.worldCamera = FindObjectOfType<QuickCameraTest>().camera;
        CurrentChapterIndex = ChaptersController.Instance.CurrentChapterIndex;
        CurrentLevelIndex = LevelsController.Instance.CurrentLevelIndex;
    }

    /// <summary>
    /// Registration with UpdateManager makes UpdateMe run each frame while the HUD is enabled.
    /// </summary>
    void OnEnable()
    {
        //Subscribing to events
        StatisticsManager.OnBugsValueChanged += OnBugsValueChanged;
        StatisticsManager.OnHinkaliValueChanged += OnHinkaliValueChanged;
        StatisticsManager.OnMissionCompleted += OnMissionCompleted;
        StatisticsManager.OnNeededElementsCountChanged += OnNeededElementsCountChanged;
        LoadingScreen.OnLevelAfterLoading += OnLevelAfterLoading;
        LevelEndTrigger.OnLevelEnd += OnLevelFinish;
        PlayerBehaviour.OnPlayerWasHitted += OnPlayerWasHitted;
        CameraZoomTrigger.OnHideControls += OnHideControls;
        CameraZoomTrigger.OnShowDarkLines += OnShowDarkLines;
        CameraBehaviour.OnZoomTimerEnd += OnZoomTimerEnd;
        InstagramTrigger.OnInstagramTriggerEnter += OnInstagramTriggerEnter;
        InstagramTrigger.OnInstagramTriggerExit += OnInstagramTriggerExit;
        MushroomBehavior.OnMushroomEffect += OnMushroomFound;
        ChaptersController.OnChapterUnlocked += OnChapterUnlocked;
        PauseGameFromAnimator.OnPauseGame += PauseGame;
        AutoDisableObject.OnStartPanelDeactivated += OnStartPanelDeactivated;

        //Add Updater
        UpdateManager.Instance.RegisterUpdater(this, true, false, false);
    }

    void OnDisable()
    {
        //Unsubscribing from events
        StatisticsManager.OnBugsValueChanged -= OnBugsValueChanged;
        StatisticsManager.OnHinkaliValueChanged -= OnHinkaliValueChanged;
        StatisticsManager.OnMissionCompleted -= OnMissionCompleted;
        StatisticsManager.OnNeededElementsCountChanged -= OnNeededElementsCountChanged;
        LoadingScreen.OnLevelAfterLoading -= OnLevelAfterLoading;
        LevelEndTrigger.OnLevelEnd -= OnLevelFinish;
        PlayerBehaviour.OnPlayerWasHitted -= OnPlayerWasHitted;
        CameraZoomTrigger.OnHideControls -= OnHideControls;
        CameraZoomTrigger.OnShowDarkLines -= OnShowDarkLines;
        CameraBehaviour.OnZoomTimerEnd -= OnZoomTimerEnd;
        InstagramTrigger.OnInstagramTriggerEnter -= OnInstagramTriggerEnter;
        InstagramTrigger.OnInstagramTriggerExit -= OnInstagramTriggerExit;
        MushroomBehavior.OnMushroomEffect -= OnMushroomFound;
        ChaptersController.OnChapterUnlocked -= OnChapterUnlocked;
        PauseGameFromAnimator.OnPauseGame -= PauseGame;
        AutoDisableObject.OnStartPanelDeactivated -= OnStartPanelDeactivated;
        // Clears a pause on disable, resetting timeScale to 1 if it was 0.
        Paused = false;

        //Remove Updater
        UpdateManager.Instance.UnregisterUpdater(this, true, false, false);
    }

    void Start()
    {
        if (!_isStarted)
        {
            _isStarted = true;
        }
        UpdateControls();
        // Counters read 0 until the first change event from StatisticsManager.
        tHinkaliCount.text = "0";
        tBugsCount.text = "0";
    }
#endregion

    /// <summary>
    /// WaitForSeconds uses scaled time, so the clock stops while paused and runs slow in
    /// slow-motion. Example: totalTime 125 gives 125/60 = 2 and 125%60 = 5, shown as "02:05".
    /// </summary>
    IEnumerator Timer()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            totalTime++;
            StatisticsManager.Instance.JourneyDuration = totalTime; //set duration to statistic
            timerText.text = String.Format("{0:00}:{1:00}", (int)(totalTime / 60), (int)(totalTime % 60));  //Format  Minute:Second
        }
    }

    private void OnStartPanelDeactivated()
    {
        // Switched to unscaled time so menu animations still play while timeScale is 0.
        _guiAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        _timer = Timer();
        StartCoroutine(_timer);
    }

    /// <summary>
    /// Escape priority: on the level-complete screen it goes back to the menu; on the screenshot
    /// screen it hides it; otherwise it opens the pause menu, or closes pause or options when
    /// paused. If the level is complete but its menu is not showing yet, the later checks still
    /// apply.
    /// </summary>
    public override void UpdateMe()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (IsLevelCompleted)
            {
                if (_guiAnimator.GetCurrentAnimatorStateInfo(0).tagHash == _levelCompleteTagHash)
                {
                    BackToMainMenu();
                    return;
                }
            }
            if (_guiAnimator.GetCurrentAnimatorStateInfo(0).tagHash == _instagramTagHash)
            {
                HideInstagramObjects();
                return;
            }
            if (!Paused)
            {
                EnablePauseMenu();
            }
            else if (Paused)
            {
                if (_guiAnimator.GetCurrentAnimatorStateInfo(0).tagHash == _pauseTagHash)
                {
                    DisablePauseMenu();
                }
                else if (_guiAnimator.GetCurrentAnimatorStateInfo(0).tagHash == _optionTagHash)
                {
                    _guiAnimator.SetTrigger("HideOptions");
                }
            }
        }
    }

    private void UpdateControls()
    {
        // Each input object is shown or hidden directly from its own setting flag.
        buttonsInput.SetActive(GameSettingsManager.Instance.IsButtonsInput);
        accelerometerInput.SetActive(GameSettingsManager.Instance.IsAccelerometerInput);
        newControlSystemInput.SetActive(GameSettingsManager.Instance.IsNewControlSystemInput);
    }

    /// <summary>
    /// When the app is sent to the background during play, the pause menu is opened.
    /// </summary>
    void OnApplicationPause(bool pauseState)
    {
        if (pauseState && !Paused)
        {
            EnablePauseMenu();
        }
    }

    void OnHinkaliValueChanged()
    {
        _isDumplingCountChanged = true;
        tHinkaliCount.text = StatisticsManager.Instance.HinkaliCount.ToString();
    }

    void OnBugsValueChanged()
    {
        tBugsCount.text = StatisticsManager.Instance.BugsCount.ToString();
    }

    void OnNeededElementsCountChanged(NeededObject id)
    {
        // The first candy entry with a matching id has its outline swapped for the filled icon.
        var candyObject = Array.Find(candyImages, (c) => { return c.id == id; });
        candyObject.candyOutlineObject.SetActive(false);
        candyObject.candyObject.SetActive(true);
    }

    void OnMissionCompleted(string mission)
    {
        // The popup is shown, then WaitForAnimationEnd plays the sound and hides it after its
        // animation.
        missionText.text = mission;
        missionCompleted.SetActive(true);
        StartCoroutine(WaitForAnimationEnd(missionCompleted));
    }

    void OnMushroomFound(bool value)
    {
        _guiAnimator.SetBool(_mushroomEffectHash, value);
    }

    /// <summary>
    /// Waiting to the end of the frame lets the animator enter its state before the length is read.
    /// The sound is skipped for the object named InstagramButton. Without an Animator the object is
    /// hidden right after that frame; otherwise after the state's length in scaled seconds.
    /// </summary>
    IEnumerator WaitForAnimationEnd(GameObject animatedObject)
    {
        yield return new WaitForEndOfFrame();
        if (animatedObject.name != "InstagramButton")
        {
            _audioSource.PlayOneShot(missionCompletedSound);
        }

        var anim = animatedObject.GetComponent<Animator>();
        if (anim != null)
        {
            yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
        }
        animatedObject.SetActive(false);
    }

    void OnPlayerWasHitted(FlyingEnemyBehavior enemy)
    {
        _guiAnimator.SetTrigger(_hittedHash);
    }

    void OnInstagramTriggerEnter(PictureProperties properties)
    {
        _properties = properties;
        instagramButton.SetActive(true);
    }

    void OnInstagramTriggerExit()
    {
        // The out animation is started before WaitForAnimationEnd reads the state length, so the
        // hide waits for it.
        instagramButton.GetComponent<Animator>().Play("InstagramButtonOut");
        _properties = null;
        StartCoroutine(WaitForAnimationEnd(instagramButton));
    }

    public void OnLevelAfterLoading()
    {
        // Canvas and animator are turned back on after loading, then the chosen control scheme is
        // applied.
        if (!_mainCanvas.enabled)
        {
            _mainCanvas.enabled = true;
        }
        if (!_guiAnimator.enabled)
        {
            _guiAnimator.enabled = true;
        }
        // Shows the scheme just chosen in the controls tutorial.
        UpdateControls();
    }

    void OnHideControls()
    {
        _guiAnimator.SetBool(_hideControlsHash, true);
        // Marks a cut scene; the HUD stays hidden until OnZoomTimerEnd clears the flag.
        IsCutScene = true;
    }

    void OnShowDarkLines()
    {
        _guiAnimator.SetTrigger(_showCutSceneHash);
        IsCutScene = true;
        // Slows time to 0.1 over half a real second.
        StartCoroutine(ChangeTimeScale(0.5f, 0.1f));
    }

    void OnZoomTimerEnd()
    {
        if (_guiAnimator.GetBool(_hideControlsHash))
        {
            _guiAnimator.SetBool(_hideControlsHash, false);
        }
        // The hide trigger is set only while the cut scene state is showing, so it is not left
        // pending on another state.
        if (_guiAnimator.GetCurrentAnimatorStateInfo(0).IsName("ShowCutScene"))
        {
            _guiAnimator.SetTrigger(_hideCutSceneHash);
        }
        IsCutScene = false;
        // Time is ramped back to 1 only if slow-motion is still in effect.
        if (Time.timeScale != 1)
        {
            StartCoroutine(ChangeTimeScale(0.5f, 1));
        }
    }

    /// <summary>
    /// Uses unscaled delta time so the ramp advances even when time is slowed. Example: from 1 to
    /// 0.1 over 0.5 s, after 0.25 real seconds the scale is Lerp(1, 0.1, 0.5) = 0.55.
    /// </summary>
    IEnumerator ChangeTimeScale(float duration, float value)
    {
        float startTimeValue = Time.timeScale;
        float time = 0;

        while (time < duration)
        {
            // A pause takes over the time scale; unpausing sets it back to 1.
            if (Paused)
            {
                // Stops without setting the final value or raising OnPaused.
                yield break;
            }
            time += Time.unscaledDeltaTime;

            if (time >= duration)
            {
                time = duration;
            }

            Time.timeScale = Mathf.Lerp(startTimeValue, value, Mathf.Clamp01(time / duration));

            yield return null;
        }

        // Also covers a duration of 0 or less, where the loop never runs.
        Time.timeScale = value;

        // Reaching 1 reports unpaused; any other target, such as 0.1, reports paused to listeners.
        if (value == 1)
        {
            if (OnPaused != null) OnPaused(false);
        }
        else
        {
            if (OnPaused != null) OnPaused(true);
        }
    }

    private void PauseGame()
    {
        // Called by an animator event, so Paused flips when the pause animation reaches that
        // point, not when Escape is pressed.
        Paused = !Paused;
    }

    public void ExitToMainMenu()
    {
        _isStarted = false;
        // Unlike BackToMainMenu, this skips the ending-story check.
        LoadLevel(_returnSceneName);
    }

    public void BackToMainMenu()
    {
        _isStarted = false;

        // On level 5 of chapter 5 or later, an unseen ending story raises OnGameEnd instead of
        // loading a scene. Chapter 5's ending is saved as the last story, a DLC chapter's under its index.
        // The level's own indices from Awake: finishing it may have moved the controllers on.
        if (CurrentChapterIndex >= 5 && CurrentLevelIndex == 5)
        {
            // Example: chapter 5, level 5 with the last story shown loads the scene; chapter 6,
            // level 5 with the last story shown but its DLC ending not shown raises OnGameEnd.
            if (!GameSettingsManager.Instance.IsLastStoryShown || (CurrentChapterIndex > 5 &&
                !GameSettingsManager.Instance.IsEndDLCStoryShown(CurrentChapterIndex)))
            {
                if (OnGameEnd != null) OnGameEnd();
                return;
            }
        }

        LoadLevel(_returnSceneName);
    }

    //Getting return scene name from event
    private void OnChapterUnlocked(int chapterIndex)
    {
        // Example: unlocking chapter 3 makes both menu exits load "Story3" instead of "MainMenu".
        _returnSceneName = "Story" + chapterIndex;
    }

    public void HideCutScene()
    {
        if (OnCutSceneTapSubmitted != null)
        {
            OnCutSceneTapSubmitted();
        }
    }

    /// <summary>
    /// Ignored after completion. OnUIWasClicked (true) is sent only when neither rotate button is
    /// held, matching the release signal of the rotate properties.
    /// </summary>
    public void Jump()
    {
        if (IsLevelCompleted) return;
        if (OnButtonJumpPressed != null)
        {
            OnButtonJumpPressed();
        }

        if (!RotateToRightValue && !RotateToLeftValue)
        {
            if (OnUIWasClicked != null)
            {
                OnUIWasClicked(true);
            }
        }
    }

    public void RotateToRight(bool value)
    {
        // With the new control scheme, pressing right while left is held jumps first; the right
        // value is stored after.
        if (newControlSystemInput.activeSelf && value && RotateToLeftValue)
        {
            Jump();
        }

        RotateToRightValue = value;
    }

    public void RotateToLeft(bool value)
    {
        // Mirror of RotateToRight: left pressed while right is held jumps first.
        if (newControlSystemInput.activeSelf && value && RotateToRightValue)
        {
            Jump();
        }

        RotateToLeftValue = value;
    }

    public void RestartLevel()
    {
        // Reloads the current scene through the same loading screen path.
        LoadLevel(SceneManager.GetActiveScene().name);        
    }

    void LoadLevel(string levelName)
    {
        // The name is assigned before the object is activated, so it is in place when its enable
        // callbacks run.
        loadingScreen.GetComponent<LoadingScreen>().levelName = levelName;
        loadingScreen.SetActive(true);
    }

    public void EnablePauseMenu()
    {
        // Raises OnPaused and starts the show animation; Paused itself flips later through
        // PauseGame.
        if (OnPaused != null) OnPaused(true);
        _guiAnimator.SetTrigger(_showPauseHash);
    }

    public void DisablePauseMenu()
    {
        if (OnPaused != null) OnPaused(false);
        _guiAnimator.SetTrigger(_hidePauseHash);
    }

    public void TakeScreenshot()
    {
        WorldHandle.Instance.UpdateControls(false);
        // _properties is null here if the trigger has already been left.
        InstagramAndFriend.Instance.TakeScreenshot(_properties);
        _guiAnimator.SetTrigger("ShowScreenshot");
        _audioSource.PlayOneShot(instaShot);
    }

    public void OnNewFriendEnter(PictureProperties properties, MyFriendsManager.FriendType friendType)
    {
        WorldHandle.Instance.UpdateControls(false);
        InstagramAndFriend.Instance.ShowNewFriend(properties, friendType);
        _guiAnimator.SetTrigger("ShowScreenshot");
    }

    public void HideInstagramObjects()
    {
        _guiAnimator.SetTrigger("HideScreenshot");
        // Invoke runs on scaled time, so at timeScale 0 DisableObjects waits until time resumes.
        InstagramAndFriend.Instance.Invoke("DisableObjects", 0.25f);
    }

    void OnLevelFinish()
    {
        // Stops the timer, any time-scale ramp and pending popup hides.
        StopAllCoroutines();
        OnHideControls();
        WorldHandle.Instance.UpdateControls(true);

        // Blocks further rotation and jump input, and lets Escape return to the menu once the
        // complete screen shows.
        IsLevelCompleted = true;
        if (!_isDumplingCountChanged)
        {
            Singleton<UM_GameServiceManager>.Instance.UnlockAchievement(AchievementAndLeaderboradKeysID.HUNGER_GAMES);
        }
        
        // Five scaled seconds before the complete screen.
        Invoke("FinishLvl", 5f);
    }

    void FinishLvl()
    {
        // Closes the Instagram button before the level-complete menu appears.
        OnInstagramTriggerExit();
        _audioSource.PlayOneShot(levelCompleteSound);
        _guiAnimator.SetTrigger("ShowLvlComplete");
    }
}
