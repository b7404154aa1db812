/*
 * Exercises the menu's secondary screens: the photo feed and gallery, achievements, sound, control
 * and language options, options sub-menu navigation, unlock-all and reset, the about-us links,
 * loading screens and the rate-us prompts. Each helper builds a small object tree inactive, wires
 * the component's fields, and only then activates it, so Unity's Awake/OnEnable logic runs with
 * every reference in place. Photos are real PNG files written into dataPath, with backdated
 * creation times to control their order. Results are read from object state, PlayerPrefs-backed
 * settings singletons and substring matches on EngineHost.Log.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Cat = CharacterSelectController.CharacterType;

/// <summary>The menu's other views: photo feed, achievements, options, about us, loading screens, rate us.</summary>
public class MenuExtrasTests : GameTest
{
    /// <summary>
    /// Creating the object inactive before parenting keeps a child from being enabled under an
    /// active parent before its fields are set. SetParent with false keeps the local transform, so
    /// the child does not take on world-space offsets.
    /// </summary>
    static GameObject Go(string name, Component parent = null, bool active = true)
    {
        var g = new GameObject(name);
        if (!active) g.SetActive(false);
        if (parent != null) g.transform.SetParent(parent.transform, false);
        return g;
    }
    /// <summary>
    /// True when any log line contains the text anywhere, so a check can match a message by a
    /// fragment such as "rating page".
    /// </summary>
    static bool Logged(string s) => EngineHost.Log.Exists(l => l.Contains(s));
    /// <summary>
    /// Ranges matter: sound sliders use -30..0 or -40..0 so the minimum can be checked. Control
    /// sliders keep the default 0..1 and act as on/off switches.
    /// </summary>
    static Slider Slider(string name, GameObject parent, float min = 0f, float max = 1f)
    {
        var s = Make<Slider>(name, parent.transform);
        s.minValue = min; s.maxValue = max;
        return s;
    }
    /// <summary>
    /// Only pointerId and x vary and y stays 0, so in the pinch test the distance between two
    /// pointers is simply the difference of their x values.
    /// </summary>
    static PointerEventData Pointer(int id, float x) => new PointerEventData(null) { pointerId = id, position = new Vector2(x, 0) };

    /// <summary>
    /// Writes a blank size×size texture as a PNG and backdates its creation time by minutesAgo. The
    /// feed sorts by this time: with beach at 10 minutes and level_13 at 5, level_13 is newer and
    /// is listed first.
    /// </summary>
    void Png(string name, int size, int minutesAgo)
    {
        string path = Path.Combine(dataPath, name + ".png");
        File.WriteAllBytes(path, new Texture2D(size, size).EncodeToPNG());
        File.SetCreationTime(path, DateTime.Now.AddMinutes(-minutesAgo));
    }

    /// <summary>The Catstagram view: InstagramUI over a snapping ScrollRect whose content starts with a header; the photo prefab.</summary>
    static InstagramUI Feed()
    {
        // The prefab's button calls SelectImageForZoom through a persistent listener, which is how
        // a tap on a photo starts zooming.
        var prefab = EngineHost.Prefab("Photo");
        var shot = prefab.AddComponent<ScreenshotProperties>();
        shot.image = prefab.AddComponent<RawImage>();
        prefab.AddComponent<Button>().onClick.AddPersistentListener(shot.SelectImageForZoom);
        shot.screenshotName = Make<Text>("name", prefab.transform);
        shot.screenshotDescription = Make<Text>("tags", prefab.transform);
        // The view stays inactive until instagramPrefab and scrollRect are assigned, so
        // InstagramUI's enable-time load finds both. The header is the content's first child,
        // which puts photos at index 1 and up.
        var view = Go("catstagramView", null, false);
        var scroll = Make<ScrollRect>("scroll", view.transform);
        scroll.content = Make<RectTransform>("content", scroll);
        Make<RectTransform>("header", scroll.content);
        scroll.gameObject.AddComponent<ScrollRectInstagramSelect>().enabled = false;
        var feed = view.AddComponent<InstagramUI>();
        feed.instagramPrefab = (RectTransform)prefab.transform;
        feed.scrollRect = scroll;
        view.SetActive(true);
        return feed;
    }

    static InstagramScaleImage Zoomer(out ScrollRect zoom)
    {
        // The zoom ScrollRect starts inactive with a fully transparent Image. The test checks that
        // zooming activates it and raises the Image's alpha to 0.75.
        zoom = Go("zoom", null, false).AddComponent<ScrollRect>();
        zoom.gameObject.AddComponent<Image>().color = Color.clear;
        var scaler = Go("zoomer", null, false).AddComponent<InstagramScaleImage>();
        scaler.scrollRect = zoom;
        scaler.gameObject.SetActive(true);
        return scaler;
    }

    [Fact]
    public void PhotoFeedListsNewestFirstZoomsSavesAndShares()
    {
        Png("beach", 3, 10);
        Png("level_13", 4, 5);
        var feed = Feed();
        var scaler = Zoomer(out var zoom);
        var content = feed.scrollRect.content;
        // Three children are the header plus the two PNGs written above.
        Assert.Equal(3, content.childCount);
        var shot = content.GetChild(1).GetComponent<ScreenshotProperties>();
        // "level_13" becomes "LEVEL 13" with the level-complete tags. Width 4 shows the texture
        // was loaded from the 4×4 file rather than left blank.
        Assert.Equal(("LEVEL 13", "#cat #levelcomplete", 4), (shot.screenshotName.text, shot.screenshotDescription.text, shot.image.texture.width));
        var beach = content.GetChild(2).GetComponent<ScreenshotProperties>();
        // A file name that is not level_N gets the "BEACH_NAME" and "beach_tags" strings instead.
        Assert.Equal(("BEACH_NAME", "beach_tags"), (beach.screenshotName.text, beach.screenshotDescription.text));
        Run(0.05f);
        // The snapping component on the scroll object has to be enabled shortly after the feed
        // opens.
        Assert.True(feed.scrollRect.GetComponent<ScrollRectSnap>().enabled);

        var photo = shot.image.rectTransform;
        // The photo is moved to x = 600 so the check after zooming ends can show its original
        // place was restored.
        photo.anchoredPosition = new Vector2(600, 0);
        // The tap reparents the photo under the zoom view, shows that view and disables the button
        // so a second tap can't start another zoom.
        photo.GetComponent<Button>().onClick.Invoke();
        Assert.Same(zoom.transform, photo.parent);
        Assert.True(zoom.gameObject.activeSelf);
        Assert.False(photo.GetComponent<Button>().interactable);
        Run(0.2f);
        Assert.Equal(1.7f, photo.localScale.x, 3);
        Assert.Equal(0.75f, zoom.GetComponent<Image>().color.a, 3);
        var pinch = photo.GetComponent<PhotoZoomPinch>();
        // Two pointers start 100 apart. Pointer 1 is dragged 5 per step for 60 steps to x = 400, a
        // fourfold spread, yet the scale stops at 2.5. It is then dragged back 2 per step for 120
        // steps to x = 160, and the scale stops at 1.
        pinch.OnPointerDown(Pointer(0, 0));
        pinch.OnPointerDown(Pointer(1, 100));
        for (int i = 1; i <= 60; i++) pinch.OnDrag(Pointer(1, 100 + 5 * i));
        Assert.Equal(2.5f, photo.localScale.x, 3);
        for (int i = 1; i <= 120; i++) pinch.OnDrag(Pointer(1, 400 - 2 * i));
        Assert.Equal(1f, photo.localScale.x, 3);

        // Ending the zoom must undo every change from the tap: parent and index, the x = 600
        // position, the button state, the zoom view and the added PhotoZoomPinch.
        scaler.EndPhotoZooming();
        Run(0.2f);
        Assert.Same(photo, content.GetChild(1));
        Assert.Equal(600f, photo.localPosition.x, 3);
        Assert.True(photo.GetComponent<Button>().interactable);
        Assert.False(zoom.gameObject.activeSelf);
        Assert.Null(photo.GetComponent<PhotoZoomPinch>());

        // Saving has to write exactly one file into the gallery folder. The share text is built
        // from "My cat: " plus the shown name.
        shot.SavePhotoToGallary();
        Assert.True(Logged("[Alert] Succeded!"));
        Assert.Single(Directory.GetFiles(UM_Camera.GalleryPath));
        shot.ShareImage();
        Assert.True(Logged("[Share] New Photo: My cat: LEVEL 13"));
    }

    [Fact]
    public void FeedReloadsWhenReopenedAndEmptiesWhenThePhotosAreGone()
    {
        var feed = Feed();
        var content = feed.scrollRect.content;
        // With no PNGs in dataPath only the header remains.
        Assert.Equal(1, content.childCount);
        feed.gameObject.SetActive(false);
        Png("level_2", 2, 1);
        feed.gameObject.SetActive(true);
        // The reload happens on re-activation; one frame is run before counting.
        EngineHost.Frame();
        Assert.Equal(2, content.childCount);
        feed.gameObject.SetActive(false);
        feed.gameObject.SetActive(true);
        EngineHost.Frame();
        // Reopening without new files must not add duplicate entries.
        Assert.Equal(2, content.childCount);
        var old = content.GetChild(1).GetComponent<ScreenshotProperties>().image.texture;
        feed.gameObject.SetActive(false);
        Png("beach", 2, 2);
        feed.gameObject.SetActive(true);
        EngineHost.Frame();
        // Adding a file rebuilds the list with 3 children. Unity's overloaded == reports the old
        // texture as null once it has been destroyed, so earlier textures are released rather than
        // reused.
        Assert.Equal((3, true), (content.childCount, old == null));
        feed.gameObject.SetActive(false);
        File.Delete(Path.Combine(dataPath, "level_2.png"));
        File.Delete(Path.Combine(dataPath, "beach.png"));
        feed.gameObject.SetActive(true);
        EngineHost.Frame();
        // With both files deleted the feed drops back to the header alone.
        Assert.Equal(1, content.childCount);
    }

    [Fact]
    public void GallerySaveReportsAFailureAndAnswersEachSaveOnce()
    {
        var shot = Make<ScreenshotProperties>("photo");
        shot.image = shot.gameObject.AddComponent<RawImage>();
        // With no texture assigned the save reports failure.
        shot.SavePhotoToGallary();
        Assert.True(Logged("[Alert] Failed!"));
        shot.image.texture = new Texture2D(2, 2);
        shot.SavePhotoToGallary();
        shot.SavePhotoToGallary();
        // Two saves must log exactly two successes. A single save that answered more than once, or
        // an earlier failed save answering late, would make the count higher.
        Assert.Equal(2, EngineHost.Log.Count(l => l.Contains("[Alert] Succeded!")));
    }

    static AchievementUI Achievement(string id, GameObject view)
    {
        // The item is activated while its parent view is still inactive, so its enable logic waits
        // until the view is shown and the whole list is built.
        var a = Go(id, view.transform, false).AddComponent<AchievementUI>();
        a.achievementID = id;
        a.achievementProgress = Make<Text>("progress", a);
        a.lockedAchievement = Go("locked", a);
        a.unlockedAchievement = Go("unlocked", a);
        a.gameObject.SetActive(true);
        return a;
    }

    [Fact]
    public void AchievementsShowProgressAndTheServiceConnects()
    {
        var service = UM_GameServiceManager.Instance;
        var bugs = UltimateMobileSettings.Instance.GetAchievementById("bugdestroyerjunior");
        // Before the view exists, bugdestroyerjunior gets 3 steps and newcomer is unlocked, so the
        // first display has to read stored progress.
        service.IncrementAchievementByCurrentSteps(bugs, 3);
        service.UnlockAchievement("newcomer");
        var view = Go("achievementView", null, false);
        var bugUI = Achievement("bugdestroyerjunior", view);
        var newcomer = Achievement("newcomer", view);
        var speedy = Achievement("speedycat", view);
        var manager = view.AddComponent<AchievementManagerUI>();
        manager.connectedState = Go("connected", manager);
        manager.disconnectedState = Go("disconnected", manager);
        view.SetActive(true);
        // Traced values: 3 steps on bugdestroyerjunior read "3/10" and stay locked. The unlocked
        // newcomer shows no progress text. speedycat, never touched, is locked with empty text.
        // The manager starts in its disconnected state.
        Assert.Equal(("3/10", true, false), (bugUI.achievementProgress.text, bugUI.lockedAchievement.activeSelf, bugUI.unlockedAchievement.activeSelf));
        Assert.Equal(("", false, true), (newcomer.achievementProgress.text, newcomer.lockedAchievement.activeSelf, newcomer.unlockedAchievement.activeSelf));
        Assert.Equal(("", true), (speedy.achievementProgress.text, speedy.lockedAchievement.activeSelf));
        Assert.Equal((false, true), (manager.connectedState.activeSelf, manager.disconnectedState.activeSelf));

        manager.ConnectToGameCenter();
        // The connection result is only applied after a frame.
        EngineHost.Frame();
        Assert.Equal((true, false), (manager.connectedState.activeSelf, manager.disconnectedState.activeSelf));

        service.IncrementAchievementByCurrentSteps(bugs, 10);
        view.SetActive(false);
        view.SetActive(true);
        // Progress is re-read each time the view is reopened, so closing and reopening shows
        // "10/10" and the unlocked state.
        Assert.Equal(("10/10", true), (bugUI.achievementProgress.text, bugUI.unlockedAchievement.activeSelf));

        var menu = new MenuScene().menu;
        menu.ShowAchievementsUI();
        Assert.True(Logged("bugdestroyerjunior: unlocked 10/10"));
        service.SubmitScore("level1", 42, true);
        menu.ShowLeaderboardsUI();
        // Both the achievements and leaderboards screens are checked only through the lines they
        // log.
        Assert.True(Logged("level1: 42"));

        Restart();
        manager = Go("achievementView", null, false).AddComponent<AchievementManagerUI>();
        manager.connectedState = Go("connected", manager);
        manager.disconnectedState = Go("disconnected", manager);
        manager.gameObject.SetActive(true);
        manager.ConnectToGameCenter();
        // The manager is destroyed after starting a connection and before the frame that would
        // finish it. The frame must still run without an exception.
        UnityEngine.Object.Destroy(manager.gameObject);
        EngineHost.Frame();
    }

    [Fact]
    public void SoundSlidersDriveTheMixerAndAreSavedOnClose()
    {
        var mixer = new AudioMixer();
        var audio = Go("AudioManager", null, false).AddComponent<AudioManager>();
        audio.mixer = mixer;
        audio.paused = new AudioMixerSnapshot(mixer, "Paused");
        audio.unpaused = new AudioMixerSnapshot(mixer, "Unpaused");
        audio.gameObject.SetActive(true);
        var panel = Go("SoundMenu", null, false);
        var sound = panel.AddComponent<SoundOptionsUI>();
        sound.musicSlider = Slider("music", panel, -30, 0);
        sound.sfxSlider = Slider("sfx", panel, -30, 0);
        panel.SetActive(true);
        // A frame runs after activation so the panel's setup completes before the sliders are
        // moved.
        EngineHost.Frame();
        sound.musicSlider.value = -12;
        // Slider values go to the mixer's "Music" parameter unchanged, here -12.
        Assert.True(mixer.GetFloat("Music", out float music) && music == -12);
        sound.musicSlider.value = -30;
        sound.sfxSlider.value = -5;
        mixer.GetFloat("Music", out music);
        mixer.GetFloat("SFX", out float sfx);
        // The slider's minimum, -30, is written as -80 rather than -30, while SFX at -5 passes
        // through.
        Assert.Equal((-80f, -5f), (music, sfx));

        panel.SetActive(false);
        Application.persistentDataPath = dataPath;
        // Closing the panel stores both values in the settings manager, including the -80 minimum.
        Assert.Equal((-80f, -5f), (GameSettingsManager.Instance.MusicVolume, GameSettingsManager.Instance.SFXVolume));
    }

    [Fact]
    public void PauseMenuSoundSlidersChangeTheMixerAtOnce()
    {
        var s = new LevelScene().Open();
        var options = s.pause.gameObject.AddComponent<OptionsUI>();
        options.musicSlider = Slider("music", s.pause.gameObject, -40, 0);
        options.sfxSlider = Slider("sfx", s.pause.gameObject, -40, 0);
        // The options page is reached through the pause screen's own navigation, then the slider
        // values must reach the mixer immediately at -25 and -10.
        s.Go("ShowPause", "Pause", "Options");
        options.musicSlider.value = -25;
        options.sfxSlider.value = -10;
        s.audio.mixer.GetFloat("Music", out float music);
        s.audio.mixer.GetFloat("SFX", out float sfx);
        Assert.Equal((-25f, -10f), (music, sfx));
    }

    [Fact]
    public void ControlSlidersAllowOneSchemeAndAreSaved()
    {
        // Tilt is selected before the panel opens so its slider starts on.
        GameSettingsManager.Instance.SelectTilt();
        var panel = Go("ControlsMenu", null, false);
        var controls = panel.AddComponent<ControlsOptionsUI>();
        var tilt = controls.accelerometerSlider = Slider("tilt", panel);
        var buttons = controls.buttonsSlider = Slider("buttons", panel);
        var newSystem = controls.newControlSystemButton = Slider("new", panel);
        panel.SetActive(true);
        EngineHost.Frame();
        // The active scheme's slider reads 1 and is not interactable, so it can't be switched off
        // directly, only replaced.
        Assert.Equal((1f, false), (tilt.value, tilt.interactable));
        buttons.value = 1;
        // Turning buttons on turns tilt and the new system off, frees tilt and locks buttons:
        // exactly one scheme stays selected.
        Assert.Equal((0f, true, 0f, false), (tilt.value, tilt.interactable, newSystem.value, buttons.interactable));
        newSystem.value = 1;
        Assert.Equal((0f, true, 0f, false), (buttons.value, buttons.interactable, tilt.value, newSystem.interactable));
        panel.SetActive(false);
        var s = GameSettingsManager.Instance;
        // Closing the panel saves only the new control system.
        Assert.Equal((false, false, true), (s.IsAccelerometerInput, s.IsButtonsInput, s.IsNewControlSystemInput));
        s.LockAllElements();
        // Locking every element, marking the first story shown, removing the Chapter6 key and
        // running GameSetup must not change the saved control scheme.
        s.SetFirstStoryIsShown();
        PlayerPrefs.DeleteKey("Chapter6");
        Make<GameSetup>();
        EngineHost.Frame();
        Assert.Equal((false, false, true), (s.IsAccelerometerInput, s.IsButtonsInput, s.IsNewControlSystemInput));

        var pause = Go("Options", null, false);
        var options = pause.AddComponent<OptionsUI>();
        options.musicSlider = Slider("music", pause, -40, 0);
        options.sfxSlider = Slider("sfx", pause, -40, 0);
        tilt = options.accelerometerSlider = Slider("tilt", pause);
        buttons = options.buttonsSlider = Slider("buttons", pause);
        pause.SetActive(true);
        EngineHost.Frame();
        // The pause options have no new-system slider. With the new system saved, the buttons
        // slider reads 1 and tilt 0.
        Assert.Equal((0f, 1f), (tilt.value, buttons.value));
        tilt.value = 1;
        Assert.Equal(0f, buttons.value);
        options.musicSlider.value = -40;
        pause.SetActive(false);
        // Closing saves tilt as the scheme, and the -40 music minimum becomes -80.
        Assert.Equal((true, false, -80f), (s.IsAccelerometerInput, s.IsButtonsInput, s.MusicVolume));
    }

    static LanguageItemUI Language(GameObject list, SystemLanguage language)
    {
        // The selection marker starts inactive; the list decides which one to show.
        var item = Make<LanguageItemUI>(language.ToString(), list.transform);
        item.language = language;
        item.isSelectedObject = Go("selected", item, false);
        return item;
    }

    [Fact]
    public void LanguageListMarksTheCurrentLanguageAndSelectsAnother()
    {
        var list = Go("LanguagesMenu", null, false);
        var ui = list.AddComponent<LanguageOptionsUI>();
        var en = Language(list, SystemLanguage.English);
        var ru = Language(list, SystemLanguage.Russian);
        // The private _languages array is filled by reflection before activation, so the enable
        // logic has the items when it marks the current language.
        typeof(LanguageOptionsUI).GetField("_languages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, new[] { en, ru });
        list.SetActive(true);
        EngineHost.Frame();
        Assert.Equal((true, false), (en.isSelectedObject.activeSelf, ru.isSelectedObject.activeSelf));
        ui.SelectLanguage(ru);
        Assert.Equal((false, true), (en.isSelectedObject.activeSelf, ru.isSelectedObject.activeSelf));
        // Selecting a language moves the marker, switches the localization manager, re-localizes
        // the "loading" key and stores the choice in the "Language" PlayerPrefs key.
        Assert.Equal((int)SystemLanguage.Russian, LocalizationManager.Instance.CurrentLanguage);
        Assert.Equal("Загрузка...", LocalizationManager.Instance.LocalizedText("loading"));
        Assert.Equal((int)SystemLanguage.Russian, PlayerPrefs.GetInt("Language"));

        list = Go("LanguagesMenu", null, false);
        ui = list.AddComponent<LanguageOptionsUI>();
        en = Language(list, SystemLanguage.English);
        typeof(LanguageOptionsUI).GetField("_languages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(ui, new[] { en });
        list.SetActive(true);
        EngineHost.Frame();
        // A fresh list with English only must switch the language back and mark its item.
        ui.SelectLanguage(en);
        Assert.Equal((true, (int)SystemLanguage.English), (en.isSelectedObject.activeSelf, LocalizationManager.Instance.CurrentLanguage));
    }

    [Fact]
    public void OptionsSubMenusRerouteTheReturnButtonUntilBack()
    {
        var view = Go("optionsView", null, false);
        var animator = view.AddComponent<Animator>();
        var options = view.AddComponent<OptionsMenuManager>();
        options.returnButton = Make<Button>("return", options);
        int closed = 0;
        // closed counts only calls of this listener, which closes the whole options view.
        options.returnButton.onClick.AddPersistentListener(() => closed++);
        view.SetActive(true);
        EngineHost.Frame();
        foreach (Action subMenu in new Action[] { options.ShowSoundMenu, options.ShowControlsMenu, options.ShowLanguagesMenu })
        {
            // The trigger is cleared before each sub-menu so the check after Return sees a trigger
            // set by that Return alone.
            animator.ResetTrigger("OptionsMenu");
            subMenu();
            Assert.True(options.isViewChanged);
            options.returnButton.onClick.Invoke();
            // While a sub-menu is open, Return goes back to the options page and clears
            // isViewChanged without calling the close listener.
            Assert.Equal((0, false, true), (closed, options.isViewChanged, animator.GetBool("OptionsMenu")));
        }
        Assert.True(animator.GetBool("SoundMenu") && animator.GetBool("ControlsMenu") && animator.GetBool("LanguagesMenu"));
        animator.ResetTrigger("OptionsMenu");
        options.returnButton.onClick.Invoke();
        // With no sub-menu open, Return calls the close listener once and does not set the
        // OptionsMenu trigger.
        Assert.Equal((1, false), (closed, animator.GetBool("OptionsMenu")));
    }

    [Fact]
    public void UnlockAllOpensEverythingAndResetAsksThenLocksAgain()
    {
        Make<GameSetup>();
        EngineHost.Frame();
        var scene = new MenuScene();
        scene.options.UnlockAll();
        // UnlockAll has to open chapters 1–6 with level 5 in each, the rabbit friend and the
        // Dracula cat, and set 75 total stars.
        Assert.True(Enumerable.Range(1, 6).All(c => ChaptersController.Instance.IsChapterUnlocked(c) && LevelsController.Instance.IsLevelUnlocked(c, 5)));
        Assert.True(MyFriendsManager.Instance.IsFriendUnlocked(MyFriendsManager.FriendType.RABBIT));
        Assert.True(CharacterSelectController.Instance.IsCharacterUnlocked(Cat.DRACULA_CAT));
        Assert.Equal(75, GameSettingsManager.Instance.TotalStars);
        // A saved photo is added so the reset can be shown to delete screenshots too.
        Png("level_3", 2, 1);

        var dialog = scene.dialogs.confirmationDialogUI;
        scene.menu.ResetAllProgress();
        Assert.True(dialog.gameObject.activeSelf);
        dialog.noButton.onClick.Invoke();
        // "No" keeps all progress and plays the dialog's ConfirmationOut state.
        Assert.True(scene.dialogs.dialogsAnimator.GetCurrentAnimatorStateInfo(0).IsName("ConfirmationOut"));
        Assert.True(ChaptersController.Instance.IsChapterUnlocked(2));
        scene.menu.ResetAllProgress();
        dialog.yesButton.onClick.Invoke();
        Assert.False(ChaptersController.Instance.IsChapterUnlocked(2));
        // "Yes" locks everything but level 1-1, clears the stars and deletes every PNG in
        // dataPath.
        Assert.Equal((true, false), (LevelsController.Instance.IsLevelUnlocked(1, 1), LevelsController.Instance.IsLevelUnlocked(1, 2)));
        Assert.False(MyFriendsManager.Instance.IsFriendUnlocked(MyFriendsManager.FriendType.RABBIT));
        Assert.False(CharacterSelectController.Instance.IsCharacterUnlocked(Cat.DRACULA_CAT));
        Assert.Equal(0, GameSettingsManager.Instance.TotalStars);
        Assert.Empty(Directory.GetFiles(dataPath, "*.png"));
    }

    [Fact]
    public void AboutUsOpensEachLinkAndIgnoresTapsForASecond()
    {
        var about = Go("aboutUsView", null, false).AddComponent<AboutUs>();
        about.facebookURL = "fb"; about.twitterURL = "tw"; about.instagramURL = "ig"; about.webSiteURL = "web";
        about.gameObject.SetActive(true);
        // Traced times: Facebook opens at 0. Twitter at 0.5 is ignored. Instagram at 1.1 opens, so
        // the ignored tap did not restart the one-second wait. The web site at 2.2 opens, 1.1
        // after Instagram.
        about.RedirectToFacebook();
        Run(0.5f);
        about.RedirectToTwitter();
        Run(0.6f);
        about.RedirectToInstagram();
        Run(1.1f);
        about.RedirectToWebSite();
        // Substring(21) removes the 21-character "Application.OpenURL: " prefix, leaving only the
        // URLs.
        Assert.Equal(new[] { "fb", "ig", "web" }, EngineHost.Log.Where(l => l.StartsWith("Application.OpenURL: ")).Select(l => l.Substring(21)));
    }

    static T Loading<T>(string level, float wait, bool withCanvas = true) where T : LoadingScreen
    {
        var view = Go("loadingView", null, false);
        view.AddComponent<Image>().color = Color.clear;
        var loading = view.AddComponent<T>();
        // Without a canvas there is no menu to remove or music to fade. The second loading test
        // uses this for a cover screen.
        if (withCanvas)
        {
            loading.mainCanvas = Make<Canvas>("MenuCanvas");
            loading.mainCanvas.worldCamera = Make<Camera>("Main Camera");
            loading.mainCanvas.worldCamera.gameObject.AddComponent<AudioSource>();
        }
        loading.waitTime = wait;
        loading.levelName = level;
        loading.loadingProgressText = Make<Text>("progress", view.transform);
        return loading;
    }

    [Fact]
    public void LoadingScreenFadesDropsTheMenuAndLoadsAfterRealTime()
    {
        var loading = Loading<LoadingScreen>("Level2.3", 2f);
        var canvas = loading.mainCanvas;
        var music = canvas.worldCamera.GetComponent<AudioSource>();
        loading.gameObject.SetActive(true);
        Run(0.5f);
        // After 0.5 the screen's image is opaque, the menu camera's music is silent and the main
        // canvas has been destroyed.
        Assert.Equal((1f, 0f), (loading.GetComponent<Image>().color.a, music.volume));
        Assert.True(canvas == null);
        Assert.Equal("Loading...", loading.loadingProgressText.text);
        // Scaled time is frozen here. The level still loads between 1.9 and 2.1 seconds in total,
        // so the 2-second wait counts real time.
        Time.timeScale = 0f;
        Run(1.4f);
        Assert.NotEqual("Level2.3", SceneManager.GetActiveScene().name);
        Run(0.2f);
        Assert.Equal("Level2.3", SceneManager.GetActiveScene().name);

        var hud = new LevelScene(2, 3).Open().menu;
        hud.GetComponent<Canvas>().enabled = false;
        hud.GetComponent<Animator>().enabled = false;
        var cover = Loading<LoadingScreen>("", 60f, false);
        cover.gameObject.SetActive(true);
        // Allowing the next scene re-enables the level HUD's Canvas and Animator and destroys the
        // cover itself.
        cover.AllowShowNextScene();
        EngineHost.Frame();
        Assert.True(hud.GetComponent<Canvas>().enabled && hud.GetComponent<Animator>().enabled);
        Assert.True(cover == null);
    }

    [Theory]
    [InlineData(true, false, "MainMenu", true)]
    [InlineData(false, false, "Level1.1", true)]
    [InlineData(false, true, "Level1.1", false)]
    public void StoryLoadingScreenGoesToTheMenuOrOnAndMarksTheFirstStory(bool fromMenu, bool shownBefore, string next, bool fromMenuAfter)
    {
        if (shownBefore) GameSettingsManager.Instance.SetFirstStoryIsShown();
        GameSettingsManager.IsStoryLoadedFromMainMenu = fromMenu;
        var loading = Loading<StoryLoadingScreen>("Level1.1", 0.5f);
        loading.gameObject.SetActive(true);
        // Showing the screen always marks the first story as shown.
        Assert.True(GameSettingsManager.Instance.IsFirstStoryShown);
        Assert.Equal(fromMenuAfter, GameSettingsManager.IsStoryLoadedFromMainMenu);
        Run(0.6f);
        Assert.Equal(next, SceneManager.GetActiveScene().name);
    }

    /// <summary>The level scene's LvlCompleteMenu with a rate-us cat (animator and button) for DEFAULT_CAT and SUSHI_CAT.</summary>
    static LvlCompleteMenu Complete(int chapter, int level)
    {
        var m = new LevelScene(chapter, level).Open().complete;
        // Both cats start inactive; the menu decides which one, if any, appears.
        m.mainCharacters = new[] { Cat.DEFAULT_CAT, Cat.SUSHI_CAT }.Select(c =>
        {
            var cat = Go(c.ToString(), m, false);
            cat.AddComponent<Animator>();
            cat.AddComponent<Button>();
            return new CharacterInfo { characterType = c, character = cat };
        }).ToArray();
        return m;
    }

    [Fact]
    public void RateUsCatOnLevelFiveOpensTheStoreAndHidesAfterTheReturn()
    {
        var menu = Complete(2, 5);
        CharacterSelectController.Instance.CurrentCharacter = Cat.SUSHI_CAT;
        menu.gameObject.SetActive(true);
        var cat = menu.mainCharacters[1].character;
        // On level 2-5 with SUSHI_CAT selected, only that character's rate-us cat is shown.
        Assert.Equal((false, true), (menu.mainCharacters[0].character.activeSelf, cat.activeSelf));
        cat.GetComponent<Button>().onClick.AddPersistentListener(menu.ShowRateUsDialog);
        cat.GetComponent<Button>().onClick.Invoke();
        Assert.True(GameSettingsManager.Instance.IsAppRated);
        // A tap marks the app rated, disables the cat's button so it can't be tapped twice, and
        // logs the Google Play page.
        Assert.False(cat.GetComponent<Button>().interactable);
        Assert.True(Logged("Google Play rating page"));
        EngineHost.ApplicationPause(true);
        EngineHost.ApplicationPause(false);
        // After the app returns from the store, the cat hides between 0.9 and 1.1 seconds later.
        Run(0.9f);
        Assert.False(cat.GetComponent<Animator>().GetBool("HideCharacter"));
        Run(0.2f);
        Assert.True(cat.GetComponent<Animator>().GetBool("HideCharacter"));
    }

    [Theory]
    [InlineData(1, 5, false)]
    [InlineData(2, 4, false)]
    [InlineData(3, 5, true)]
    public void RateUsCatOnlyAfterChapterOneOnLevelFiveUntilRated(int chapter, int level, bool rated)
    {
        if (rated) GameSettingsManager.Instance.IsAppRated = true;
        var menu = Complete(chapter, level);
        menu.gameObject.SetActive(true);
        // The cat stays hidden in chapter 1, on a level other than 5, and once the app is rated.
        Assert.False(menu.mainCharacters[0].character.activeSelf);
        if (rated) menu.ShowRateUsDialog();
        // A rated app must not open the store page even when the dialog is asked for directly.
        Assert.False(Logged("rating page"));
    }

    [Theory]
    [InlineData("RateUs", true, false)]
    [InlineData("DontRate", true, true)]
    [InlineData("Later", false, true)]
    public void RateUsDialogRatesDeclinesOrWaits(string button, bool rated, bool hidden)
    {
        var dialog = Go("dialog", null, false);
        var animator = dialog.AddComponent<Animator>();
        var rate = Make<RateUsDialog>("RateUs");
        rate.dialogAnimatorEvents = dialog.AddComponent<AnimatorEventsManager>();
        // The popup is opened by message, and that shows the dialog object that holds the animator
        // events.
        rate.gameObject.SendMessage("ShowRateUsPopup");
        Assert.True(dialog.activeSelf);
        if (button == "RateUs") rate.RateUs(); else if (button == "DontRate") rate.DontRate(); else rate.Later();
        // RateUs marks the app rated and logs the App Store page without hiding yet. DontRate
        // marks it rated and hides. Later leaves it unrated and hides.
        Assert.Equal((rated, button == "RateUs", hidden), (GameSettingsManager.Instance.IsAppRated, Logged("App Store rating page"), animator.GetBool("HideTutorial")));
        EngineHost.ApplicationPause(true);
        EngineHost.ApplicationPause(false);
        Run(1.1f);
        // After a pause and resume, every case has hidden the dialog within 1.1 seconds.
        Assert.True(animator.GetBool("HideTutorial"));
    }
}
