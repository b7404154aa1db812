/*
 * Drives the main menu through MenuScene against the engine host: first run, view changes and
 * Escape, chapters, levels, characters and friends. Each test sets saved progress through the
 * singleton controllers, builds a menu or boot tree, and presses buttons through Go, Settle or
 * direct onClick calls. It advances time with Frames or Run, then checks views, texts, active
 * objects, scene names and saved state. Most tests end with NoErrors. Scene loads of MainMenu
 * build a fresh MenuScene into next through the hook set in the constructor.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Cat = CharacterSelectController.CharacterType;
using FriendType = MyFriendsManager.FriendType;

/// <summary>The main menu: first run, menu views, chapters, levels, characters, friends screen.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// The menu built by the latest load of the MainMenu scene; tests read it after LoadScene or
    /// BackToMainMenu.
    /// </summary>
    MenuScene next;

    public MenuTests()
    {
        // The ui is activated straight away, not through Open. So a test runs the fade frames
        // itself after the load. Other scene names build nothing.
        EngineHost.SceneBuilder = n => { if (n == "MainMenu") { next = new MenuScene(); next.ui.SetActive(true); } };
    }

    static GameSettingsManager Settings => GameSettingsManager.Instance;
    static ChaptersController Chapters => ChaptersController.Instance;
    static LevelsController Levels => LevelsController.Instance;
    static CharacterSelectController Cats => CharacterSelectController.Instance;
    static MyFriendsManager Friends => MyFriendsManager.Instance;
    static string Scene => SceneManager.GetActiveScene().name;
    static int Steps(string id) => UM_GameServiceManager.Instance.GetAchievementProgressInSteps(id);

    /// <summary>The boot scene: GameSetup and the logo's loading screen.</summary>
    static GameSetup Boot()
    {
        // The root stays inactive until GameSetup and the logo screen have their fields.
        // Activating it at the end then starts both fully set.
        var root = new GameObject("Boot");
        root.SetActive(false);
        var setup = Make<GameSetup>("GameSetup", root.transform);
        setup.firstLevelMission = new[] { new MissionInfo { missionType = MissionType.COLLECT_HINKALI, missionValue = 5 } };
        var logo = Make<Image>("Logo", root.transform).gameObject.AddComponent<LogoLoadingScreen>();
        // After waitTime 2 the logo screen loads a scene. The first-run test runs 2.1 s to pass
        // it.
        logo.levelName = "Story1";
        logo.waitTime = 2f;
        logo.loadingProgressText = Make<Text>("progress", logo);
        root.SetActive(true);
        return setup;
    }

    static void Stars(int chapter, params int[] stars)
    {
        // stars[l] is the result for level l + 1, each with time 30. So Stars(1, 3, 3, 3, 3, 1)
        // gives chapter 1 thirteen stars.
        for (int l = 0; l < stars.Length; l++) Levels.SetLevelStarsAndTime(chapter, l + 1, stars[l], 30);
    }

    /// <summary>Chapter 1: levels 1 and 2 won with 3 and 1 stars, level 3 open.</summary>
    static void PlayFirstLevels()
    {
        // Starts from the first-run state, then records results through the current level index.
        Settings.LockAllElements();
        Levels.CurrentLevelIndex = 1;
        // Level 1 gets 3 stars and level 2 then gets 1, so chapter 1 totals 4 of 15 and level 3 is
        // the next open one.
        Levels.UnlockLevels(3, 30);
        Levels.CurrentLevelIndex = 2;
        Levels.UnlockLevels(1, 50);
    }

    // First run
    [Fact]
    public void FirstRunLocksEverythingOnceAndLaterStartsKeepProgress()
    {
        var setup = Boot();
        // One frame lets the boot objects start before the first-run state is checked.
        EngineHost.Frame();
        Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
        // On first run only chapter 1 is open, but level 1 of every chapter is unlocked and level
        // 2 is not.
        for (int c = 1; c <= 6; c++)
        {
            Assert.Equal(c == 1, Chapters.IsChapterUnlocked(c));
            Assert.True(Levels.IsLevelUnlocked(c, 1));
            Assert.False(Levels.IsLevelUnlocked(c, 2));
        }
        // Only DEFAULT_CAT and MINT_CAT start unlocked, and neither counts as new.
        foreach (Cat cat in Enum.GetValues(typeof(Cat)))
            Assert.Equal(cat == Cat.DEFAULT_CAT || cat == Cat.MINT_CAT, Cats.IsCharacterUnlocked(cat));
        Assert.False(Cats.IsAnyCharacterNew);
        Assert.False(Friends.IsFriendUnlocked(FriendType.RABBIT));
        Assert.Equal(0, Settings.TotalStars);
        // The same array GameSetup was given, not a copy, becomes the mission list.
        Assert.Same(setup.firstLevelMission, MissionManager.Instance.missionsInfo);
        MissionManager.Instance.SetMissionCompletedStatus("1", "COLLECT_HINKALI");
        Assert.True(MissionManager.Instance.IsMissionCompleted("1", "COLLECT_HINKALI"));
        // 2.1 s passes the logo's 2 s wait, and with the first story not yet shown it loads
        // Story1.
        Run(2.1f);
        Assert.Equal("Story1", Scene);

        // A 2-star result and the story flag are saved. After Restart and a new boot, the logo
        // loads the menu instead and the progress is still there.
        Levels.CurrentLevelIndex = 1;
        Levels.UnlockLevels(2, 40);
        Settings.SetFirstStoryIsShown();
        Restart();
        Boot();
        Run(2.1f);
        Assert.Equal("MainMenu", Scene);
        Assert.True(Levels.IsLevelUnlocked(1, 2));
        Assert.Equal(2, Settings.TotalStars);
        Assert.True(Cats.IsCharacterUnlocked(Cat.MINT_CAT));
        NoErrors();
    }

    // Menu views
    [Fact]
    public void MenuViewsChangeOnTheHideEventAndEscapeGoesBack()
    {
        Settings.LockAllElements();
        var s = new MenuScene().Open();
        var m = s.menu;
        // ShowChapterSelect alone leaves the current view unchanged. Only the hide event raised by
        // Settle switches it.
        Assert.Same(m.mainMenuView, m.currentView);
        m.ShowChapterSelect();
        Assert.Same(m.mainMenuView, m.currentView);
        s.Settle();
        Assert.Same(m.chapterSelectView, m.currentView);
        Assert.False(m.mainMenuView.activeSelf);
        Assert.True(m.chapterSelectView.activeSelf);
        // A plain inactive object with no Animator can also be shown. Showing the main menu with
        // false then switches at once, deactivating it.
        var plain = new GameObject("plain");
        plain.SetActive(false);
        m.ShowView(plain);
        MenuScene.Frames(MenuScene.FadeFrames);
        m.ShowView(m.mainMenuView, false);
        Assert.Same(m.mainMenuView, m.currentView);
        Assert.True(m.mainMenuView.activeSelf);
        Assert.False(plain.activeSelf);
        m.ShowView(m.chapterSelectView, false);

        // Level select shows the play button. From achievements, ShowChapterOrLevelSelect returns
        // to level select because that was the last select view.
        s.Go(m.ShowLevelSelect);
        Assert.True(m.playButton.gameObject.activeSelf);
        s.Go(m.ShowAchievements);
        s.Go(m.ShowChapterOrLevelSelect);
        Assert.Same(m.levelSelectView, m.currentView);
        s.Go(m.ShowCharacterSelect);
        // Escape from character select goes back to level select once the hide event has run.
        MenuScene.Escape();
        s.Settle();
        Assert.Same(m.levelSelectView, m.currentView);

        // ResetAllProgress opens the confirmation dialog. Escape then only closes it
        // (ConfirmationOut), and the view stays on level select.
        m.ResetAllProgress();
        MenuScene.Escape();
        Assert.True(s.dialogs.dialogsAnimator.GetCurrentAnimatorStateInfo(0).IsName("ConfirmationOut"));
        s.DialogClipEnds();
        Assert.False(s.dialogs.dialogsAnimator.gameObject.activeSelf);
        Assert.Same(m.levelSelectView, m.currentView);
        // Escape steps from level select to chapter select. A further Escape there quits, which
        // the host logs as Application.Quit.
        MenuScene.Escape();
        s.Settle();
        Assert.Same(m.chapterSelectView, m.currentView);
        MenuScene.Escape();
        Assert.Contains("Application.Quit", EngineHost.Log);

        s.Go(m.ShowLevelSelect);
        // Pressing play from the shown level select loads Level1.1 after the loading screen's 1 s.
        s.playButton.onClick.Invoke();
        s.Settle();
        Run(1f);
        Assert.Equal("Level1.1", Scene);
        // Coming back from a level, the newly built menu opens on level select.
        SceneManager.LoadScene("MainMenu");
        MenuScene.Frames(MenuScene.FadeFrames);
        Assert.Same(next.menu.levelSelectView, next.menu.currentView);
        NoErrors();
    }

    [Fact]
    public void EscapeLeavesAnOptionsSubMenuFirstAndOtherViewsGoToThePreviousSelect()
    {
        Settings.LockAllElements();
        var s = new MenuScene().Open();
        var m = s.menu;
        s.Go(m.ShowChapterSelect);
        s.Go(m.ShowOptions);
        // With the sound submenu open, Escape only closes it: isViewChanged stays false and the
        // view is still options after Settle.
        s.options.ShowSoundMenu();
        MenuScene.Escape();
        Assert.False(s.options.isViewChanged);
        s.Settle();
        Assert.Same(m.optionsView, m.currentView);
        MenuScene.Escape();
        s.Settle();
        Assert.Same(m.chapterSelectView, m.currentView);
        // Friends opened from chapter select also goes back to chapter select on Escape.
        s.Go(m.ShowFriendsView);
        MenuScene.Escape();
        s.Settle();
        Assert.Same(m.chapterSelectView, m.currentView);
        NoErrors();
    }

    [Fact]
    public void AfterTheFirstStoryTheMenuOpensOnLevelSelectOnce()
    {
        Settings.LockAllElements();
        // The flag makes the menu open on level select with the additional buttons shown. Opening
        // clears it, so the next menu, after EngineHost.Reset, opens on the main menu again.
        GameSettingsManager.IsStoryLoadedFromMainMenu = true;
        var s = new MenuScene().Open();
        Assert.Same(s.menu.levelSelectView, s.menu.currentView);
        Assert.False(GameSettingsManager.IsStoryLoadedFromMainMenu);
        Assert.True(s.menu.additionalButtons.gameObject.activeSelf);
        EngineHost.Reset();
        var again = new MenuScene().Open();
        Assert.Same(again.menu.mainMenuView, again.menu.currentView);
        NoErrors();
    }

    // Chapters
    [Fact]
    public void ChaptersShowLockAndStarsAndTheArrowsMoveBetweenThem()
    {
        PlayFirstLevels();
        // Chapter 2 is unlocked directly. The starsToUnlock values are changed before Open, which
        // is when the menu checks them against chapter 1's 4 stars.
        Chapters.UnlockChapter(2, false);
        var s = new MenuScene();
        s.chapters[2].starsToUnlock = 4;
        s.chapters[3].starsToUnlock = 3;
        s.Open();
        // 4 stars: chapter 3 opens, chapter 4 waits for the next open; the dialog comes a second later.
        Assert.True(Chapters.IsChapterUnlocked(3));
        Assert.False(Chapters.IsChapterUnlocked(4));
        Assert.False(Chapters.IsChapterUnlocked(5));
        var dialog = s.dialogs.unlockedChapterDialogUI;
        Assert.Equal("Chapter 3 unlocked!", dialog.message.text);
        Assert.False(dialog.gameObject.activeInHierarchy);
        // Open already ran about 0.7 s of fade frames. 0.5 s more passes the second.
        Run(0.5f);
        Assert.True(dialog.gameObject.activeInHierarchy);
        // Yes closes the dialog through its ConfirmationOut state.
        dialog.yesButton.onClick.Invoke();
        Assert.True(s.dialogs.dialogsAnimator.GetCurrentAnimatorStateInfo(0).IsName("ConfirmationOut"));

        s.Go(s.menu.ShowChapterSelect);
        var ch = s.chapters;
        // Each chapter shows earned of 15 possible stars (5 levels times 3). Chapter 1 has 3 + 1 =
        // 4.
        Assert.Equal("4/15", ch[0].starsCount.text);
        Assert.Equal("0/15", ch[1].starsCount.text);
        Assert.True(ch[0].baseAnimator.gameObject.activeSelf);
        // Locked chapter 4 shows its locked rect instead of its base. Chapter 6's lock text and
        // count use its 60-star target.
        Assert.True(ch[3].lockedRect.gameObject.activeSelf);
        Assert.False(ch[3].baseAnimator.gameObject.activeSelf);
        Assert.Equal("Collect 60 stars to unlock Chapter 6", ch[5].lockedText.text);
        Assert.Equal("4/60", ch[5].starsUnlockCount.text);
        Assert.Equal("Chapter 1", s.chapterSelector.chapterName.text);

        var content = s.chapterScroll.GetComponent<ScrollRect>().content;
        // SeletToRight, sic, moves one chapter. After 0.6 s the name, the background red (2 / 10)
        // and the content offset (-600) follow chapter 2.
        s.chapterScroll.SeletToRight();
        Run(0.6f);
        Assert.Equal("Chapter 2", s.chapterSelector.chapterName.text);
        Assert.Equal(0.2f, s.backgroundImages[0].color.r, 3);
        Assert.Equal(-600f, content.anchoredPosition.x);
        // The base animator is enabled for the open chapter 2 and disabled for the locked chapter
        // 4.
        Assert.True(ch[1].baseAnimator.enabled);
        s.chapterScroll.SeletToRight();
        s.chapterScroll.SeletToRight();
        Run(0.6f);
        Assert.Equal("Chapter 4", s.chapterSelector.chapterName.text);
        Assert.False(ch[3].baseAnimator.enabled);
        // One step left from chapter 4 lands on chapter 3 at -1200.
        s.chapterScroll.SeletToLeft();
        Run(0.6f);
        Assert.Equal(-1200f, content.anchoredPosition.x);
        NoErrors();
    }

    // Levels
    [Fact]
    public void LevelsShowTheirStateAndThePlayButtonLoadsTheLevel()
    {
        PlayFirstLevels();
        var s = new MenuScene().Open();
        s.Go(s.menu.ShowChapterSelect);
        // Clicking the chapter 1 page opens its level select after Settle.
        s.chapters[0].GetComponent<Button>().onClick.Invoke();
        s.Settle();
        var lv = s.levels[0];
        Assert.Same(s.menu.levelSelectView, s.menu.currentView);
        // Levels 1 to 3 are open. Only levels 1 and 2 have results, so only they show stars, and
        // level 2 shows one.
        Assert.Equal(new[] { true, true, true, false, false }, lv.Select(l => l.unlockedImage.gameObject.activeSelf));
        Assert.Equal(new[] { false, false, false, true, true }, lv.Select(l => l.lockedImage.gameObject.activeSelf));
        Assert.Equal(new[] { true, true, false, false, false }, lv.Select(l => l.starParent.gameObject.activeSelf));
        Assert.Equal(new[] { true, false, false }, lv[1].stars.Select(x => x.gameObject.activeSelf));
        Assert.True(s.playButton.gameObject.activeSelf);
        // The play button starts on the last open level, level 3 at x 600, with its missions: 10 *
        // 3 = 30 items.
        Assert.Equal(600f, s.playButton.transform.position.x);
        Assert.Equal("Collect 30 dumplings", s.missions.missionsText[0].text);
        Assert.Equal("Finish in under 2 minutes", s.missions.missionsText[1].text);

        // Choosing level 1 moves the button to 200 and shows 10.
        lv[0].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(200f, s.playButton.transform.position.x);
        Assert.Equal("Collect 10 dumplings", s.missions.missionsText[0].text);
        s.playButton.onClick.Invoke();
        s.Settle();
        // Pressing play sets the current level and hands over that level's own mission array.
        Assert.Equal(1, Levels.CurrentLevelIndex);
        Assert.Same(lv[0].missions, MissionManager.Instance.missionsInfo);
        Run(1f);
        Assert.Equal("Level1.1", Scene);
        NoErrors();
    }

    [Fact]
    public void AChapterAboveFivePlaysItsStoryOnceAndAllOpenLevelsFocusTheLast()
    {
        Settings.LockAllElements();
        // With every level and chapter 6 open, level select focuses level 5, at x 1000.
        Levels.UnlockAllLevels();
        Chapters.UnlockChapter(6);
        var s = new MenuScene().Open();
        s.Go(s.menu.ShowLevelSelect);
        Assert.Equal(1000f, s.playButton.transform.position.x);
        s.playButton.onClick.Invoke();
        s.Settle();
        Run(1f);
        // The first play of chapter 6 loads its story. After returning to the menu, the same
        // button loads the level.
        Assert.Equal("Story6", Scene);
        SceneManager.LoadScene("MainMenu");
        MenuScene.Frames(MenuScene.FadeFrames);
        next.playButton.onClick.Invoke();
        next.Settle();
        Run(1f);
        Assert.Equal("Level6.5", Scene);
    }

    // Characters
    [Fact]
    public void SelectingACharacterSavesItAndTheMenuShowsIt()
    {
        Settings.LockAllElements();
        var s = new MenuScene().Open();
        var button = s.characterButton.characterInfo;
        s.Go(s.menu.ShowLevelSelect);
        // The character button at first shows entry 0's image.
        Assert.True(button[0].character.activeSelf);
        s.Go(s.menu.ShowCharacterSelect);
        CharacterUI def = s.characters[(int)Cat.DEFAULT_CAT], mint = s.characters[(int)Cat.MINT_CAT];
        // Only the current cat's label reads Selected. SUSHI_CAT starts locked.
        Assert.Equal("Selected", def.selectedText.GetComponent<Text>().text);
        Assert.True(s.characters[(int)Cat.SUSHI_CAT].lockedCharacter.activeSelf);

        // Selecting the mint cat saves it, swaps the labels, colours its state image and sets its
        // Jump flag.
        mint.unlockedCharacter.GetComponent<Button>().onClick.Invoke();
        Assert.Equal(Cat.MINT_CAT, Cats.CurrentCharacter);
        Assert.Equal("Select", def.selectedText.GetComponent<Text>().text);
        Assert.Equal("Selected", mint.selectedText.GetComponent<Text>().text);
        Assert.Equal(Color.green, mint.selectStateImage.color);
        Assert.True(mint.catAnimator.GetBool("Jump"));

        // Back on level select, the character button shows the mint cat's image instead. The
        // choice also survives Restart.
        MenuScene.Escape();
        s.Settle();
        Assert.True(button[(int)Cat.MINT_CAT].character.activeSelf);
        Assert.False(button[0].character.activeSelf);
        Restart();
        Assert.Equal(Cat.MINT_CAT, Cats.CurrentCharacter);
        NoErrors();
    }

    [Fact]
    public void ChapterAndTotalStarsUnlockCatsAndANewCatsGlowGoesWhenScrolledTo()
    {
        Settings.LockAllElements();
        // Chapter stars: 13, 14 and 12. Chapters 1 and 2 reach 13 while chapter 3 falls one short.
        // The total is then set to 77.
        Stars(1, 3, 3, 3, 3, 1);
        Stars(2, 3, 3, 3, 3, 2);
        Stars(3, 3, 3, 3, 3, 0);
        Settings.TotalStars = 77;
        var s = new MenuScene().Open();
        s.Go(s.menu.ShowLevelSelect);
        // BROWN_CAT is already unlocked when level select shows, and the character button's
        // particles are on.
        Assert.True(Cats.IsCharacterUnlocked(Cat.BROWN_CAT));
        Assert.True(s.characterButton.partcileSystem.activeSelf);
        s.Go(s.menu.ShowCharacterSelect);
        Assert.True(Cats.IsCharacterUnlocked(Cat.SUSHI_CAT));
        Assert.True(Cats.IsCharacterUnlocked(Cat.GIRL_CAT));
        Assert.False(Cats.IsCharacterUnlocked(Cat.WHITE_CAT));
        Assert.False(Cats.IsCharacterUnlocked(Cat.GRAY_CAT));
        var sushi = s.characters[(int)Cat.SUSHI_CAT];
        Assert.True(sushi.unlockedCharacter.activeSelf);
        // A newly unlocked cat shows its unlocked button and a glow.
        Assert.True(sushi.glowImage.activeSelf);

        // Scrolling right reaches SUSHI_CAT. After going further and back, its select button is
        // still interactable, and it stops being new and loses its glow.
        s.characterScroll.ScrollToRight();
        Run(1.2f);
        var select = sushi.unlockedCharacter.GetComponent<Button>();
        Assert.True(select.interactable);
        s.characterScroll.ScrollToRight();
        Run(1f);
        s.characterScroll.ScrollToLeft();
        Run(1f);
        Assert.True(select.interactable);
        Assert.False(Cats.IsCharacterNew(Cat.SUSHI_CAT));
        Assert.False(sushi.glowImage.activeSelf);
        // BROWN_CAT was never scrolled to, so it stays new.
        Assert.True(Cats.IsCharacterNew(Cat.BROWN_CAT));
        // Leaving and reopening character select keeps SUSHI_CAT not new and without its glow.
        s.Go(s.menu.ShowLevelSelect);
        s.Go(s.menu.ShowCharacterSelect);
        Assert.True(s.menu.characterView.activeSelf);
        Assert.False(Cats.IsCharacterNew(Cat.SUSHI_CAT));
        Assert.False(sushi.glowImage.activeSelf);
        NoErrors();
    }

    [Fact]
    public void TheGrayCatComesWithThePovarFriendOrTheFacebookPage()
    {
        Settings.LockAllElements();
        var s = new MenuScene().Open();
        var animator = s.characterSelector.GetComponent<Animator>();
        s.Go(s.menu.ShowCharacterSelect);
        // Two redirects still give exactly one OpenURL entry for the character selector's URL.
        s.characterSelector.RedirectToFacebook();
        s.characterSelector.RedirectToFacebook();
        Assert.Single(EngineHost.Log, "Application.OpenURL: " + s.characterSelector.facebookURL);
        // 1.1 s later the selector's Animator is in ShowCharacter. Closing the window unlocks
        // GRAY_CAT and moves it to HideCharacter.
        Run(1.1f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("ShowCharacter"));
        s.characterSelector.DisableCharacterWindow();
        Assert.True(Cats.IsCharacterUnlocked(Cat.GRAY_CAT));
        Assert.True(s.characters[(int)Cat.GRAY_CAT].unlockedCharacter.activeSelf);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("HideCharacter"));

        // After a reset, saving the POVAR friend alone unlocks GRAY_CAT by the time level select
        // shows, while BROWN_CAT stays locked.
        Settings.ResetProgress();
        Friends.SaveNewFriend(FriendType.POVAR);
        s.Go(s.menu.ShowLevelSelect);
        Assert.True(Cats.IsCharacterUnlocked(Cat.GRAY_CAT));
        Assert.False(Cats.IsCharacterUnlocked(Cat.BROWN_CAT));
        NoErrors();
    }

    // Friends screen
    [Fact]
    public void FriendsScreenShowsUnlockedFriendsWithAGlowUntilScrolledToAndShares()
    {
        Settings.LockAllElements();
        Friends.SaveNewFriend(FriendType.RABBIT);
        // Both flags are set before the menu is built, so its notifications start on.
        Settings.NewInstashot(true);

        // The friends' own scene: the unlocked ones stand there; back goes to the menu.
        var scene = new GameObject("Friends");
        // The friends scene is built inactive and activated only once its loader fields are set.
        scene.SetActive(false);
        var loader = scene.AddComponent<MyFriendsLoader>();
        loader.friends = new[] { FriendType.RABBIT, FriendType.BOO }.Select(f => new Friend { friendType = f, friendNorm = Make<Transform>(f.ToString(), loader) }).ToArray();
        loader.loadingScreen = Make<Image>("loading", loader).gameObject;
        loader.loadingScreen.SetActive(false);
        loader.loadingScreen.AddComponent<LoadingScreen>().loadingProgressText = Make<Text>("text", loader.loadingScreen.transform);
        scene.SetActive(true);
        // Only the unlocked RABBIT stands in the friends scene. BOO's object is hidden.
        Assert.True(loader.friends[0].friendNorm.gameObject.activeSelf);
        Assert.False(loader.friends[1].friendNorm.gameObject.activeSelf);
        // Going back loads MainMenu on the next frame, which builds the menu into next.
        loader.BackToMainMenu();
        EngineHost.Frame();
        Assert.Equal("MainMenu", Scene);
        var s = next;
        MenuScene.Frames(MenuScene.FadeFrames);

        Assert.True(s.mainMenuUI.newFriendNotification.activeSelf);
        Assert.True(s.mainMenuUI.instagramNotification.activeSelf);
        s.Go(s.menu.ShowFriendsView);
        // friends[0] and friends[2] follow the FriendType order without NONE.
        FriendUI rabbit = s.friends[0], boo = s.friends[2];
        Assert.True(rabbit.glowImage.activeSelf);
        Assert.True(boo.lockedCharacter.activeSelf);
        Assert.False(boo.glowImage.activeSelf);
        // The friends view turns background image 0 to friendsColor.
        Assert.Equal(MenuScene.friendsColor, s.backgroundImages[0].color);

        // A drag from x 600 to 100 ends one page to the left of its start, 500 units, the friends'
        // page spacing. After 1.2 s the rabbit's glow is off and no friend is new.
        s.friendsScroll.OnEndDrag(new PointerEventData(EventSystem.current) { pressPosition = new Vector2(600, 0), position = new Vector2(100, 0) });
        Run(1.2f);
        Assert.False(rabbit.glowImage.activeSelf);
        Assert.False(Friends.IsAnyFriendNew);
        rabbit.ShareImage();
        // Sharing logs the friend's name and the 64 by 48 sprite image.
        Assert.Contains("[Share] New Photo: My cat: RABBIT" + Environment.NewLine + "#cat #dumplings [image 64x48]", EngineHost.Log);

        // From friends or catstagram opened on the main menu, Escape returns there. By then both
        // notifications are off.
        MenuScene.Escape();
        s.Settle();
        Assert.Same(s.menu.mainMenuView, s.menu.currentView);
        s.Go(s.menu.ShowCatstagram);
        MenuScene.Escape();
        s.Settle();
        Assert.Same(s.menu.mainMenuView, s.menu.currentView);
        Assert.False(s.mainMenuUI.newFriendNotification.activeSelf);
        Assert.False(s.mainMenuUI.instagramNotification.activeSelf);
        NoErrors();
    }

    // Rules the menus rest on
    [Fact]
    public void OnlyRegisteredItemsUnlockAndALockPutsBackTheNewFlagsAndTheCat()
    {
        // Before LockAllElements nothing is registered, so these unlocks and saves have no effect.
        Chapters.UnlockChapter(2);
        Cats.UnlockCharacter(Cat.SUSHI_CAT);
        Friends.SaveNewFriend(FriendType.FOXY);
        Assert.False(Chapters.IsChapterUnlocked(2));
        Assert.False(Cats.IsCharacterUnlocked(Cat.SUSHI_CAT));
        Assert.False(Friends.IsFriendUnlocked(FriendType.FOXY));

        Settings.LockAllElements();
        Friends.SaveNewFriend(FriendType.FOXY);
        Friends.SaveNewFriend(FriendType.BOO);
        // Clearing FOXY's new flag still leaves BOO new.
        Friends.DeleteFriendIsNewState(FriendType.FOXY);
        Assert.True(Friends.IsAnyFriendNew);
        // Unlocking every character marks the ones not already unlocked as new, but not
        // DEFAULT_CAT.
        Cats.UnlockAllCharacters();
        Assert.False(Cats.IsCharacterNew(Cat.DEFAULT_CAT));
        Assert.True(Cats.IsCharacterNew(Cat.DRACULA_CAT));
        Cats.CurrentCharacter = Cat.DRACULA_CAT;

        // A reset clears the new flags and friends and puts DEFAULT_CAT back as current, while
        // MINT_CAT stays unlocked.
        Settings.ResetProgress();
        Assert.False(Cats.IsAnyCharacterNew);
        Assert.False(Friends.IsAnyFriendNew);
        Assert.False(Friends.IsFriendUnlocked(FriendType.BOO));
        Assert.Equal(Cat.DEFAULT_CAT, Cats.CurrentCharacter);
        Assert.True(Cats.IsCharacterUnlocked(Cat.MINT_CAT));
    }
}
