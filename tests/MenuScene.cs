/*
 * Builds the main-menu object tree in code, so tests can drive the menu scripts such as
 * MainMenuManager and its views. The constructor creates a camera and a canvas, then everything
 * under an inactive "UI" object. It fills each component's fields and wires buttons with
 * persistent listeners. Open activates the tree and runs the frames the first fade needs. Settle,
 * Go, Escape and Frames then stand in for the animation events and input that move between views,
 * and the public readonly fields give assertions a handle on each built part.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main-menu scene as the game's scene holds it, built inactive (add to it, then Open()):
/// camera and menu canvas, UI { Background, Dialogs, MainMenu { the views named as MainMenuManager's fields,
/// playButton, catBack, missions, levels1..6 (each chapter's LevelSelectorUI), additionalButtons } }, buttons wired as the inspector does.
/// Each view has an Animator (FadeIn/FadeOut of viewClip s) and an AnimatorEventsManager for its clips' events.
/// </summary>
public class MenuScene
{
    /// <summary>
    /// Length in seconds of every view's FadeIn and FadeOut state, set when each view's Animator is
    /// built.
    /// </summary>
    public const float viewClip = 0.5f;
    /// <summary>Frames a view's fade takes (clip length + 0.1 s, and a little more).</summary>
    public const int FadeFrames = (int)((viewClip + 0.2f) * 60);
    /// <summary>
    /// Each name must be a public field of MainMenuManager, because the constructor stores each
    /// view through GetField(n). A name with no such field makes GetField return null, and the
    /// SetValue call then throws.
    /// </summary>
    static readonly string[] viewNames = { "mainMenuView", "catstagramView", "chapterSelectView", "levelSelectView", "loadingView",
        "optionsView", "achievementView", "characterView", "aboutUsView", "friendsView" };

    public readonly GameObject ui;
    public readonly MainMenuManager menu;
    /// <summary>
    /// Two images under one AnimatedImageUI, set as the background's only image set. Tests read
    /// image 0's colour to see which view or chapter colour the background switched to.
    /// </summary>
    public readonly Image[] backgroundImages = new Image[2];
    public readonly ConfirmationDialogsManager dialogs;
    public readonly MainMenuUI mainMenuUI;
    public readonly ChapterSelectorUI chapterSelector;
    public readonly ScrollRectChapterSelect chapterScroll;
    /// <summary>
    /// Six chapters, indexed from 0, while their ChapterID runs from 1. So chapters[c] is chapter c
    /// + 1.
    /// </summary>
    public readonly ChapterUI[] chapters = new ChapterUI[6];
    /// <summary>
    /// levels[c] holds the five LevelUI objects of chapters[c], in level order.
    /// </summary>
    public readonly LevelUI[][] levels = new LevelUI[6][];
    public readonly MissionsUI missions;
    public readonly Button playButton;
    public readonly LoadingScreen loading;
    public readonly OptionsMenuManager options;
    public readonly CharacterSelectorUI characterSelector;
    public readonly ScrollRectCharacterSelect characterScroll;
    /// <summary>
    /// One entry per CharacterSelectController.CharacterType value, in the order Enum.GetValues
    /// returns them.
    /// </summary>
    public readonly CharacterUI[] characters;
    public readonly CharacterSelectButtonUI characterButton;
    public readonly ScrollRectFriendSelect friendsScroll;
    /// <summary>
    /// Filled in enum order with every FriendType except NONE. Entry k sits on scroll page k + 1,
    /// after the intro page.
    /// </summary>
    public readonly List<FriendUI> friends = new List<FriendUI>();

    /// <summary>Background colour of each view: ColorInfo.colors[0] (chapters: new Color(chapter / 10f, 0, 0)).</summary>
    public static readonly Color mainColor = Color.gray, instagramColor = Color.blue, characterColor = Color.yellow,
        friendsColor = Color.green, achievementsColor = new Color(1, 0, 1, 1);

    /// <summary>
    /// Builds everything before activation: ui stays inactive so each component's fields are set
    /// before Open switches it on.
    /// </summary>
    public MenuScene()
    {
        // Camera and canvas sit outside ui, so they are active from the start. The canvas renders
        // through this camera.
        var camera = Node<Camera>("Main Camera");
        camera.tag = "MainCamera";
        camera.gameObject.AddComponent<AudioSource>();
        var mainCanvas = Node<Canvas>("MenuCanvas");
        mainCanvas.renderMode = RenderMode.ScreenSpaceCamera;
        mainCanvas.worldCamera = camera;
        ui = new GameObject("UI");
        ui.SetActive(false);

        // The background gets an empty particle array rather than none, and one two-colour
        // ColorInfo per view.
        var background = Node<AnimatedBackground>("Background", ui);
        var images = Node<AnimatedImageUI>("images", background);
        for (int i = 0; i < 2; i++) backgroundImages[i] = Node<Image>("image" + i, images);
        images.images = backgroundImages;
        background.backgroundImages = new[] { images };
        background.particleSystems = new AnimateParticles[0];
        background.mainMenuColors = Colors(mainColor); background.instagramColors = Colors(instagramColor);
        background.characterSelectColors = Colors(characterColor); background.friendsColors = Colors(friendsColor);
        background.achievementsColors = Colors(achievementsColor);
        background.chaptersColorsInfo = new List<ChapterColorInfo>();
        // Colours cover ChapterIDs 1 to 7, with red = c / 10. For example, chapter 2 gives red
        // 0.2, which the chapter-scroll test checks on background image 0.
        for (int c = 1; c <= 7; c++) background.chaptersColorsInfo.Add(new ChapterColorInfo { chapterID = (ChapterID)c, colorInfo = Colors(new Color(c / 10f, 0, 0)) });

        // The dialogs' Animator object starts inactive. Its ConfirmationOut state carries
        // AutoDisableObject, which DialogClipEnds relies on to hide the dialogs again.
        dialogs = Node<ConfirmationDialogsManager>("Dialogs", ui);
        dialogs.dialogsAnimator = Node<Animator>("dialogs", dialogs);
        dialogs.dialogsAnimator.AddState("ConfirmationIn");
        dialogs.dialogsAnimator.AddBehaviour<AutoDisableObject>("ConfirmationOut");
        dialogs.dialogsAnimator.gameObject.SetActive(false);
        // The confirmation dialog has yes and no buttons. The unlocked-chapter dialog gets only a
        // yes button.
        dialogs.confirmationDialogUI = Dialog("confirmation", dialogs.dialogsAnimator, true);
        dialogs.unlockedChapterDialogUI = Dialog("unlocked", dialogs.dialogsAnimator, false);

        menu = Node<MainMenuManager>("MainMenu", ui);
        menu.gameObject.AddComponent<AudioSource>();
        // Each view is an inactive Animator object with FadeIn and FadeOut states of viewClip
        // seconds and an AnimatorEventsManager. It is then written into the same-named
        // MainMenuManager field.
        foreach (var n in viewNames)
        {
            var view = Node<Animator>(n, menu);
            view.AddState("FadeIn", null, viewClip);
            view.AddState("FadeOut", null, viewClip);
            view.gameObject.AddComponent<AnimatorEventsManager>();
            view.gameObject.SetActive(false);
            typeof(MainMenuManager).GetField(n).SetValue(menu, view.gameObject);
        }
        // The default view is the main menu. Open therefore shows it, unless the menu code picks
        // another view on start.
        menu.defaultView = menu.mainMenuView;
        // These four parts are Animator objects, but the manager takes their RectTransforms, which
        // Node always adds.
        menu.playButton = Node<Animator>("playButton", menu).GetComponent<RectTransform>();
        menu.catBack = Node<Animator>("catBack", menu).GetComponent<RectTransform>();
        menu.missionsParent = Node<Animator>("missions", menu).GetComponent<RectTransform>();
        menu.additionalButtons = Node<Animator>("additionalButtons", menu).GetComponent<RectTransform>();
        // The play button is the playButton object itself, so tests can read its position after a
        // level is chosen.
        playButton = menu.playButton.gameObject.AddComponent<Button>();
        playButton.onClick.AddPersistentListener(menu.PlayLevel);
        missions = menu.missionsParent.gameObject.AddComponent<MissionsUI>();
        // Two texts, one for each of a level's two missions.
        missions.missionsText = new[] { Node<Text>("mission1", missions), Node<Text>("mission2", missions) };
        menu.animatedBackground = background; menu.confirmationManager = dialogs;

        mainMenuUI = menu.mainMenuView.AddComponent<MainMenuUI>();
        mainMenuUI.instagramNotification = Node<RectTransform>("instagramNotification", mainMenuUI).gameObject;
        mainMenuUI.newFriendNotification = Node<RectTransform>("newFriendNotification", mainMenuUI).gameObject;

        // Chapters (chapter select) and their levels (level select).
        chapterSelector = menu.chapterSelectView.AddComponent<ChapterSelectorUI>();
        chapterSelector.chapterName = Node<Text>("chapterName", chapterSelector);
        // The chapter pages go in the returned content. chapterScroll receives the
        // ScrollRectChapterSelect added next to the ScrollRect.
        var chapterContent = Scroll(menu.chapterSelectView, out chapterScroll);
        chapterScroll.leftButton = Node<Image>("left", chapterScroll);
        chapterScroll.rightButton = Node<Image>("right", chapterScroll);
        for (int c = 0; c < 6; c++)
        {
            // Chapters are 600 units apart in the content. So showing chapter n moves the content
            // to -600 * (n - 1): -600 for chapter 2, -1200 for chapter 3.
            var ch = Node<ChapterUI>("chapter" + (c + 1), chapterContent);
            ch.GetComponent<RectTransform>().anchoredPosition = new Vector2(600 * c, 0);
            // Only chapter 6 needs stars here (60). Tests may change starsToUnlock before Open,
            // for example 4 and 3 for chapters 3 and 4.
            ch.chapterIndex = (ChapterID)(c + 1); ch.chapterName = "Chapter " + (c + 1); ch.starsToUnlock = c == 5 ? 60 : 0;
            ch.baseAnimator = Node<Animator>("base", ch);
            ch.lockedRect = Node<RectTransform>("locked", ch);
            ch.starsCount = Node<Text>("stars", ch);
            ch.lockedText = Node<Text>("lockedText", ch.lockedRect);
            ch.starsUnlockCount = Node<Text>("starsUnlockCount", ch.lockedRect);
            var chapter = ch;
            // Clicking a chapter opens level select for that chapter.
            ch.gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => menu.ShowLevelSelect(chapter));
            chapters[c] = ch;

            // The level selector is a child of MainMenu named levels1..6, not of its chapter. It
            // starts inactive.
            ch.levelsParent = Node<Animator>("levels" + (c + 1), menu).gameObject.AddComponent<LevelSelectorUI>();
            ch.levelsParent.gameObject.SetActive(false);
            levels[c] = new LevelUI[5];
            for (int l = 0; l < 5; l++)
            {
                var lv = Node<LevelUI>("level" + (l + 1), ch.levelsParent);
                // Levels sit at x = 200 * index, from 200 for level 1 to 1000 for level 5. The
                // play button is expected to move to the chosen level's x, so level 3 gives 600.
                lv.transform.position = new Vector3(200 * (l + 1), 0, 0); lv.lvlIndex = l + 1;
                lv.lockedImage = Node<Image>("locked", lv);
                lv.unlockedImage = Node<Image>("unlocked", lv);
                lv.starParent = Node<RectTransform>("stars", lv);
                lv.stars = new Image[3];
                for (int s = 0; s < 3; s++) { lv.stars[s] = Node<Image>("star" + (s + 1), lv.starParent); lv.stars[s].gameObject.SetActive(false); }
                // Mission 1 is collecting 10 * index items (level 3: 30). Mission 2 is finishing
                // under 2, the same for every level.
                lv.missions = new[] { new MissionInfo { missionType = MissionType.COLLECT_HINKALI, missionValue = 10 * (l + 1) },
                    new MissionInfo { missionType = MissionType.FINISH_UNDER, missionValue = 2 } };
                var level = lv;
                // Clicking a level moves the play button to it and shows its missions, without
                // loading anything.
                lv.gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => menu.SetPlayButtonPosAndShowMissions(level));
                levels[c][l] = lv;
            }
        }
        // The manager receives the same array the tests index, so chaptersArray[c] is chapters[c].
        menu.chaptersArray = chapters;

        // The Image is added before LoadingScreen, and the progress text is a child of the loading
        // view.
        var loadingImage = menu.loadingView.AddComponent<Image>();
        loading = menu.loadingView.AddComponent<LoadingScreen>();
        loading.mainCanvas = mainCanvas;
        // One second of wait, which is why the tests run 1 s after pressing play before checking
        // the scene.
        loading.waitTime = 1f;
        loading.loadingProgressText = Node<Text>("progress", loadingImage);

        options = menu.optionsView.AddComponent<OptionsMenuManager>();
        options.returnButton = Node<Button>("returnButton", options);
        // Leaving options returns to whichever of chapter or level select was shown last.
        options.returnButton.onClick.AddPersistentListener(menu.ShowChapterOrLevelSelect);

        // Characters: one per CharacterType, SUSHI_CAT..BLACK_CAT unlocked by 13 stars in chapters 1..4.
        characterSelector = menu.characterView.AddComponent<CharacterSelectorUI>();
        characterSelector.facebookURL = "https://www.facebook.com/example";
        var catContent = Scroll(menu.characterView, out characterScroll);
        // Enum.GetValues returns the values sorted by their underlying value, so characters[i] and
        // catInfo[i] both belong to types[i].
        var types = (CharacterSelectController.CharacterType[])Enum.GetValues(typeof(CharacterSelectController.CharacterType));
        characters = new CharacterUI[types.Length];
        var catInfo = new CharacterInfo[types.Length];
        // The character button lives under the level select view, where the chosen cat's image is
        // shown.
        characterButton = Node<CharacterSelectButtonUI>("characterButton", menu.levelSelectView.GetComponent<Animator>());
        for (int i = 0; i < types.Length; i++)
        {
            var cat = Node<CharacterUI>(types[i].ToString(), catContent);
            // Character pages are 400 units apart in the scroll content.
            cat.GetComponent<RectTransform>().anchoredPosition = new Vector2(400 * i, 0);
            // Only indices 1 to 4 name a chapter, with ChapterID i; every other character gets
            // ChapterID.NONE.
            cat.characterType = types[i]; cat.checkChapterID = i >= 1 && i <= 4 ? (ChapterID)i : ChapterID.NONE;
            cat.unlockedCharacter = Node<Button>("unlocked", cat).gameObject;
            cat.lockedCharacter = Node<Button>("locked", cat).gameObject;
            cat.glowImage = Node<Image>("glow", cat).gameObject;
            // The LocalizedText is added on the Text object, and tests read the Select and
            // Selected labels through that Text.
            cat.selectedText = Node<Text>("selected", cat).gameObject.AddComponent<LocalizedText>();
            cat.selectStateImage = Node<Image>("state", cat); cat.isSelectedColor = Color.green;
            cat.catAnimator = Node<Animator>("cat", cat);
            var c = cat;
            // Only the unlocked button selects; the locked button gets no listener.
            cat.unlockedCharacter.GetComponent<Button>().onClick.AddPersistentListener(() => characterSelector.SelectCharacter(c));
            characters[i] = cat;
            // Each type also gets a "<type>_button" image under the character button, inactive
            // until the menu shows the current cat.
            catInfo[i] = new CharacterInfo { characterType = types[i], character = Node<RectTransform>(types[i] + "_button", characterButton).gameObject };
            catInfo[i].character.SetActive(false);
        }
        characterButton.characterInfo = catInfo;
        characterButton.partcileSystem = Node<RectTransform>("particles", characterButton).gameObject;

        // Friends: an intro page, then one page per friend.
        menu.friendsView.AddComponent<FriendsSelectorUI>();
        // The friends' scroll is built like the others, with its snap script stored in
        // friendsScroll.
        var friendContent = Scroll(menu.friendsView, out friendsScroll);
        // The intro page stays at x 0, so friend pages start one step to the right.
        Node<RectTransform>("intro", friendContent);
        foreach (MyFriendsManager.FriendType f in Enum.GetValues(typeof(MyFriendsManager.FriendType)))
        {
            if (f == MyFriendsManager.FriendType.NONE) continue;
            var fr = Node<FriendUI>(f.ToString(), friendContent);
            // The offset uses the count before Add. The first friend lands at 500, the next at
            // 1000.
            fr.GetComponent<RectTransform>().anchoredPosition = new Vector2(500 * (friends.Count + 1), 0);
            fr.friendType = f; fr.friendName = f.ToString().ToLower();
            fr.unlockedCharacter = Node<Button>("unlocked", fr).gameObject;
            fr.lockedCharacter = Node<Button>("locked", fr).gameObject;
            fr.glowImage = Node<Image>("glow", fr).gameObject;
            fr.friendSprite = Node<Image>("sprite", fr);
            // A 64 by 48 texture, whose size shows up in the share log a test checks.
            fr.friendSprite.sprite = Sprite.Create(new Texture2D(64, 48), new Rect(0, 0, 64, 48), new Vector2(0.5f, 0.5f));
            friends.Add(fr);
        }
    }

    /// <summary>Activates the UI as the scene load does and runs the frames that show the default view (its fade in ends).</summary>
    public MenuScene Open()
    {
        ui.SetActive(true);
        // Runs the fade-in frames of the default view. Without them, the first assertion would run
        // mid-fade.
        Frames(FadeFrames);
        return this;
    }

    /// <summary>The hide clip of the current view raises its event (SHow); the fades then run; a level select shown raises its elements' event.</summary>
    public void Settle()
    {
        // Raises SHow on the current view's event manager, which lets the pending view change
        // happen. After the fade frames, the level select, if shown, gets its elements' event too.
        menu.currentView.GetComponent<AnimatorEventsManager>().SHow();
        Frames(FadeFrames);
        if (menu.currentView == menu.levelSelectView) menu.levelSelectView.GetComponent<AnimatorEventsManager>().ShowLevelSelectElemets();
    }

    /// <summary>Presses a menu button (a Show* call), then Settle.</summary>
    public void Go(Action button) { button(); Settle(); }

    /// <summary>The dialogs' ConfirmationOut clip ends: the controller leaves it (its AutoDisableObject hides the dialogs).</summary>
    public void DialogClipEnds() { dialogs.dialogsAnimator.SetState("ConfirmationIn"); }

    /// <summary>The Escape (back) key for one frame.</summary>
    public static void Escape() { Input.PressKey(KeyCode.Escape); EngineHost.Frame(); }

    /// <summary>
    /// Advances the engine host by n frames, one at a time.
    /// </summary>
    public static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(); }

    /// <summary>
    /// colors[0] is the given colour and colors[1] is half of it, so (0.2, 0, 0) pairs with (0.1,
    /// 0, 0).
    /// </summary>
    static ColorInfo Colors(Color c) { return new ColorInfo { colors = new[] { c, c * 0.5f } }; }

    /// <summary>
    /// Dialogs start inactive. Only withNo dialogs get a no button; the others leave noButton
    /// unset.
    /// </summary>
    static ConfirmationDialogUI Dialog(string name, Component parent, bool withNo)
    {
        var d = Node<ConfirmationDialogUI>(name, parent);
        d.yesButton = Node<Button>("yes", d);
        if (withNo) d.noButton = Node<Button>("no", d);
        d.message = Node<Text>("message", d);
        d.gameObject.SetActive(false);
        return d;
    }

    /// <summary>A ScrollRect and its snap script (T) on a child "scroll" of the view, with a "content" child; returns the content.</summary>
    static RectTransform Scroll<T>(GameObject view, out T snap) where T : ScrollRectSnap
    {
        // The view is reached through its Animator, since every view was built as an Animator
        // node.
        var rect = Node<ScrollRect>("scroll", view.GetComponent<Animator>());
        rect.content = Node<RectTransform>("content", rect);
        snap = rect.gameObject.AddComponent<T>();
        return rect.content;
    }

    /// <summary>
    /// Forwards to the GameObject overload with the component's own object as parent.
    /// </summary>
    static T Node<T>(string name, Component parent) where T : Component { return Node<T>(name, parent.gameObject); }
    /// <summary>A new UI object (RectTransform) with the component, under the parent if given.</summary>
    static T Node<T>(string name, GameObject parent = null) where T : Component
    {
        var go = new GameObject(name);
        // Adding RectTransform first makes the object a UI node, which Scroll and the
        // position-setting code need.
        go.AddComponent<RectTransform>();
        // SetParent with false keeps the new object's local values instead of keeping its world
        // position.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        // Returns the component if the object already has it, as for RectTransform, and otherwise
        // adds it.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }
}
