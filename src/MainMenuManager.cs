/*
 * Runs the main menu by switching between screens, each a child GameObject, in two phases. A Show
 * method first prepares the switch: it sets the background colour, hides the level-select widgets
 * and raises scroll events. SetAndHideView then stores the target in _showView and hides the
 * current view. The target is shown only later, when AnimatorEventsManager raises OnShowView.
 * Picking a level moves the play button, cat back and missions panel over it, and scene loads go
 * through the loading view. The static _returnView and the IsStoryLoadedFromMainMenu flag carry
 * the screen to reopen into the next OnEnable.
 */
using System;
using UnityEngine.EventSystems;
using DG.Tweening;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : BaseViewManager
{
    /// <summary>
    /// Raised when leaving a scrolling screen (chapter select, catstagram, friends, achievements,
    /// or level select in the cases below); callers check for null because it may have no
    /// subscribers.
    /// </summary>
    public static event Callback OnScrollViewHide;

    /// <summary>
    /// One trigger hash shared by the additional buttons, cat back, play button, levels parent and
    /// missions animators.
    /// </summary>
    int _hideTriggerHash = Animator.StringToHash("Hide");

    public GameObject mainMenuView;
    public GameObject catstagramView;
    public GameObject chapterSelectView;
    public GameObject levelSelectView;
    public GameObject loadingView;
    public GameObject optionsView;
    public GameObject achievementView;
    public GameObject characterView;
    public GameObject aboutUsView;
    public GameObject friendsView;

    public ChapterUI[] chaptersArray;

    public RectTransform playButton;
    public RectTransform catBack;
    public RectTransform missionsParent;

    public RectTransform additionalButtons;
    public AnimatedBackground animatedBackground;

    public ConfirmationDialogsManager confirmationManager;

    GameObject _showView;
    /// <summary>
    /// Static so it outlives this component. ShowLoading writes the current view's name here, and
    /// the next OnEnable finds the child of that name, makes it the default view and clears it.
    /// </summary>
    static string _returnView = null;
    /// <summary>
    /// The level PlayLevel will load; set by CheckLockedLevels and by tapping a level.
    /// </summary>
    LevelUI _levelToLoad;
    AudioSource _audioSource;

    OptionsMenuManager _optionsMenuManager;

    /// <summary>
    /// A stored return view wins over the story flag. defaultView is settled before base.OnEnable
    /// and before UpdateMainMenuView, which branches on it.
    /// </summary>
    public override void OnEnable()
    {
        if (!string.IsNullOrEmpty(_returnView))
        {
            defaultView = transform.Find(_returnView).gameObject;
            _returnView = null;
        }
        else
            defaultView = GameSettingsManager.IsStoryLoadedFromMainMenu ? levelSelectView : defaultView;

        base.OnEnable();

        UpdateMainMenuView();
        _audioSource = GetComponent<AudioSource>();
        _optionsMenuManager = optionsView.GetComponent<OptionsMenuManager>();
        // Without these subscriptions, hidden views would never be replaced, because ShowView runs
        // only from the OnShowView handler.
        AnimatorEventsManager.OnShowView += AnimatorEventsManager_OnShowView;
        AnimatorEventsManager.OnShowLevelSelectElements += ShowLevelSelectElements;
    }

    void OnDisable ()
    {
        AnimatorEventsManager.OnShowView-= AnimatorEventsManager_OnShowView;
        AnimatorEventsManager.OnShowLevelSelectElements -= ShowLevelSelectElements;
    }

    /// <summary>
    /// Consumes the one-shot story flag and starts with the level-select widgets hidden;
    /// ShowLevelSelectElements turns them back on.
    /// </summary>
    void UpdateMainMenuView()
    {
        if(GameSettingsManager.IsStoryLoadedFromMainMenu)
            GameSettingsManager.IsStoryLoadedFromMainMenu = false;

        playButton.gameObject.SetActive(false);
        catBack.gameObject.SetActive(false);
        missionsParent.gameObject.SetActive(false);
        
        if (defaultView == levelSelectView)
        {
            // Finds the ChapterUI whose chapterIndex matches the stored current chapter.
            ChapterUI chpUI = Array.Find(chaptersArray, n => n.chapterIndex == (ChapterID)ChaptersController.Instance.CurrentChapterIndex);
            CheckLockedLevels(chpUI);
            animatedBackground.ChapterColor(chpUI.chapterIndex);
            additionalButtons.gameObject.SetActive(true);
        }
        else if (defaultView == friendsView)
        {
            animatedBackground.FriendsColor();
        }

        CheckUnlockedChapters();
    }

    void ShowUnlockedDialog()
    {
        confirmationManager.ShowUnlockedChapterDialog(
            () =>
            {
                confirmationManager.CloseDialog();
            }
        );
    }

    /// <summary>
    /// Unlocks at most one chapter per call because of the break. For example, with 30 stars and
    /// two locked chapters needing 20 and 25, only the earlier one in the array unlocks now; the
    /// other waits for a later call.
    /// </summary>
    void CheckUnlockedChapters()
    {
        for (int i = 0; i < chaptersArray.Length; i++)
        {
            if (chaptersArray[i].starsToUnlock > 0)
            {
                int chapterIndex = (int)chaptersArray[i].chapterIndex;
                if (!ChaptersController.Instance.IsChapterUnlocked(chapterIndex) && GameSettingsManager.Instance.TotalStars >= chaptersArray[i].starsToUnlock)
                {
                    ChaptersController.Instance.UnlockChapter(chapterIndex, false);
                    confirmationManager.SetText(chapterIndex);
                    // Invoke looks the method up by name, so renaming ShowUnlockedDialog silently
                    // stops the dialog from appearing.
                    Invoke("ShowUnlockedDialog", 1.0f);
                    break;
                }
            }
        }
    }

    public void ShowMainMenu()
    {
        SetAndHideView(mainMenuView);
    }

    public void ShowCatstagram()
    {
        DisableViewElements();
        GameSettingsManager.Instance.NewInstashot(false);

        animatedBackground.InstagramColor();
        SetAndHideView(catstagramView);
    }

    public void ShowAchievements()
    {
        DisableViewElements();

        animatedBackground.AchievementsColor();
        SetAndHideView(achievementView);
    }

    public void ShowLeaderboardsUI()
    {
        Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
    }

    public void ShowAchievementsUI()
    {
        Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
    }

    /// <summary>
    /// Sound plays, and level-select widgets are hidden, only when coming back from level select.
    /// </summary>
    public void ShowChapterSelect()
    {
        if (currentView == levelSelectView)
        {
            DisableLevelSelectElements();
        }

        SetAndHideView(chapterSelectView, currentView == levelSelectView);
    }

    public void ShowLevelSelect()
    {
        ShowLevelSelect(Array.Find(chaptersArray, n => n.chapterIndex == (ChapterID)ChaptersController.Instance.CurrentChapterIndex));
    }

    /// <summary>
    /// The background is recoloured only when arriving from the character, catstagram, friends or
    /// achievements screens, and it uses the chapter index stored before the assignment below.
    /// </summary>
    public void ShowLevelSelect(ChapterUI chpUI)
    {
        if ((int)chpUI.chapterIndex < ChaptersController.chapters || currentView == characterView)
        {
            if (MainMenuManager.OnScrollViewHide != null)
                MainMenuManager.OnScrollViewHide();
        }

        if (currentView == characterView || currentView == catstagramView || currentView == friendsView || currentView == achievementView)
            animatedBackground.ChapterColor((ChapterID)ChaptersController.Instance.CurrentChapterIndex);

        ChaptersController.Instance.CurrentChapterIndex = (int)chpUI.chapterIndex;
        CheckLockedLevels(chpUI);
        SetAndHideView(levelSelectView);
    }

    /// <summary>
    /// Remembers the current screen so that OnEnable reopens it after the loaded scene returns to
    /// this menu.
    /// </summary>
    void ShowLoading()
    {
        animatedBackground.LoadingPanelColor();
        _returnView = currentView.name;
        SetAndHideView(loadingView, false);      
    }

    public void ShowOptions()
    {
        DisableViewElements();

        SetAndHideView(optionsView);
    }

    public void ShowCharacterSelect()
    {
        DisableViewElements();

        animatedBackground.CharacterSelectColor();
        SetAndHideView(characterView);
    }

    public void ShowAboutUs()
    {
        additionalButtons.GetComponent<Animator>().SetTrigger(_hideTriggerHash);
        SetAndHideView(aboutUsView);
    }

    public void ShowFriendsView()
    {
        DisableViewElements();

        animatedBackground.FriendsColor();
        SetAndHideView(friendsView, false);
    }

    /// <summary>
    /// Goes back to whichever of level select, chapter select or main menu was the previous view;
    /// any other previous view leaves the screen unchanged.
    /// </summary>
    public void ShowChapterOrLevelSelect()
    {
        if (currentView == catstagramView || currentView == friendsView || currentView == achievementView)
        {
            if (MainMenuManager.OnScrollViewHide != null)
                MainMenuManager.OnScrollViewHide();
        }

        if (previousView == levelSelectView)
            ShowLevelSelect();
        else if (previousView == chapterSelectView)
            ShowChapterSelect();
        else if (previousView == mainMenuView)
            ShowMainMenu();
    }

    /// <summary>
    /// Hides whatever belongs to the screen being left, then the additional buttons.
    /// </summary>
    void DisableViewElements()
    {
        if (currentView == levelSelectView)
        {
            DisableLevelSelectElements();
        }
        else if (currentView == chapterSelectView)
        {
            if (MainMenuManager.OnScrollViewHide != null)
                MainMenuManager.OnScrollViewHide();
        }

        additionalButtons.GetComponent<Animator>().SetTrigger(_hideTriggerHash);
    }

    public void SetAndHideView(GameObject view, bool playSound = true)
    {
        _showView = view;
        HideObject(currentView);

        if (playSound)
            _audioSource.Play();
    }

    /// <summary>
    /// Chapters above 5 show their story scene once before the first level. For example, chapter 6
    /// loads "Story6" the first time; after that, level 3 loads "Level6.3".
    /// </summary>
    public void PlayLevel()
    {
        if (_levelToLoad != null)
        {
            LevelsController.Instance.CurrentLevelIndex = _levelToLoad.lvlIndex;
            MissionManager.Instance.missionsInfo = _levelToLoad.missions;

            if (currentView != optionsView)
                DisableLevelSelectElements();

            int curentChapter = ChaptersController.Instance.CurrentChapterIndex;

            if (curentChapter > 5 && !GameSettingsManager.Instance.IsStartDLCStoryShown(curentChapter))
            {
                GameSettingsManager.Instance.SetStartDLCStoryShown(curentChapter);
                LoadScene("Story" + curentChapter);
            }
            else
                LoadScene(string.Format("Level{0}.{1}", ChaptersController.Instance.CurrentChapterIndex, _levelToLoad.lvlIndex));
        }
    }

    /// <summary>
    /// Escape first closes an open dialog. Otherwise it steps back one screen: it quits from the
    /// main menu or chapter select, and from an options submenu it returns to the options root.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (confirmationManager.dialogsAnimator.gameObject.activeSelf == true)
            {
                confirmationManager.CloseDialog();
            }
            else
            {
                if (currentView == mainMenuView || currentView == chapterSelectView)
                {
                    Application.Quit();
                }
                else if (currentView == levelSelectView)
                {
                    ShowChapterSelect();
                }
                else if (currentView == characterView)
                {
                    ShowLevelSelect();
                }
                else if (currentView == optionsView && _optionsMenuManager.isViewChanged)
                {
                    _optionsMenuManager.ShowOptionsMenu();
                }
                else
                {
                    ShowChapterOrLevelSelect();
                }
            }
        }
    }

    public void LoadScene(string name)
    {
        loadingView.GetComponent<LoadingScreen>().levelName = name;
        ShowLoading();
    }

    /// <summary>
    /// Setting the flag makes the next OnEnable open on level select.
    /// </summary>
    public void LoadStoryScene( string name)
    {
        DisableLevelSelectElements();
        GameSettingsManager.IsStoryLoadedFromMainMenu = true;
        LoadScene(name);
    }

    void ShowLevelSelectElements()
    {
        playButton.gameObject.SetActive(true);
        catBack.gameObject.SetActive(true);
        missionsParent.gameObject.SetActive(true);
    }

    /// <summary>
    /// chaptersArray is indexed by CurrentChapterIndex - 1, so chapter 1 is element 0 and the
    /// current index must lie between 1 and the array length.
    /// </summary>
    void DisableLevelSelectElements()
    {
        catBack.GetComponent<Animator>().SetTrigger(_hideTriggerHash);
        playButton.GetComponent<Animator>().SetTrigger(_hideTriggerHash);
        chaptersArray[ChaptersController.Instance.CurrentChapterIndex - 1].levelsParent.GetComponent<Animator>().SetTrigger(_hideTriggerHash);
        missionsParent.GetComponent<Animator>().SetTrigger(_hideTriggerHash);
    }

    /// <summary>
    /// The confirm callback resets progress before closing; the cancel callback only closes.
    /// </summary>
    public void ResetAllProgress()
    {
        confirmationManager.ShowConfirmationDialog(
            () =>
            {
                GameSettingsManager.Instance.ResetProgress();
                confirmationManager.CloseDialog();
            },
            () =>
            {
                confirmationManager.CloseDialog();
            }
            );
    }

    /// <summary>
    /// The widgets are switched off while they are moved and then on again. The cat back is
    /// switched off only when the level sits at a different x, so picking the same level leaves it
    /// untouched.
    /// </summary>
    public void SetPlayButtonPosAndShowMissions(LevelUI lvl)
    {
        _levelToLoad = lvl;
        missionsParent.gameObject.SetActive(false);
        playButton.gameObject.SetActive(false);

        if (catBack.position.x != lvl.transform.position.x)
            catBack.gameObject.SetActive(false);

        UpdatePostionOfPlayButton(lvl);
        missionsParent.gameObject.SetActive(true);
        playButton.gameObject.SetActive(true);
        catBack.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only the x coordinate follows the level; each widget keeps its own y.
    /// </summary>
    void UpdatePostionOfPlayButton(LevelUI level)
    {
        playButton.position = new Vector2(level.transform.position.x, playButton.position.y);
        catBack.position = new Vector2(level.transform.position.x, catBack.position.y);
        missionsParent.GetComponent<MissionsUI>().UpdateView(level.missions);
    }

    /// <summary>
    /// Focuses the last unlocked level of the chapter so the play button is ready without a tap; a
    /// null chapter does nothing.
    /// </summary>
    public void CheckLockedLevels(ChapterUI chpUI)
    {
        if (chpUI == null)
            return;

        chpUI.levelsParent.gameObject.SetActive(true);

        LevelUI toFocusLvl = chpUI.levelsParent.LastUnlockedLevel();
        _levelToLoad = toFocusLvl;
        UpdatePostionOfPlayButton(toFocusLvl);
    }

    /// <summary>
    /// Shows the screen stored by SetAndHideView. The additional buttons are re-activated only when
    /// that screen is chapter select or level select.
    /// </summary>
    void AnimatorEventsManager_OnShowView()
    {
        if (!additionalButtons.gameObject.activeSelf)
        {
            if (_showView == chapterSelectView || _showView == levelSelectView)
            {
                additionalButtons.gameObject.SetActive(true);
            }
        }

        ShowView(_showView);
    }
}
