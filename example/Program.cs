// The start: does the engine's part for the game's boot and main-menu scenes (builds their objects as the scenes hold them,
// runs the frame loop, raises what the animation clips raise) and presses the menu's buttons read from standard input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Top-level statements set the progress folder, give Build to EngineHost as its scene builder and
// add a Tick handler that drives the shared animator list. They then build the boot scene
// inactive, switch it on with Open, run frames and print the view. Each input line names a button,
// optionally followed by a number; it is handed to Press, followed by 240 frames and a print by
// Show, until input ends or the engine log holds Application.Quit. Press and Show read menu, which
// Build sets only when the MainMenu scene is built. The exit code is 1 when any exception or error
// line was logged, else 0.
const string Hide = "Hide";
// The views (children of the manager under its field names) and the Show button leading to each; no view holds a button to itself.
string[] views = { "mainMenuView", "catstagramView", "chapterSelectView", "levelSelectView", "loadingView",
    "optionsView", "achievementView", "characterView", "aboutUsView", "friendsView" };
// Kept index-aligned with views, so shows[i] names the button for views[i]; loadingView's entry is
// null, so no button name ever matches it.
string[] shows = { "ShowMainMenu", "ShowCatstagram", "ShowChapterSelect", "ShowLevelSelect", null,
    "ShowOptions", "ShowAchievements", "ShowCharacterSelect", "ShowAboutUs", "ShowFriendsView" };
// Every animator made by Controller; the Tick handler drives their transitions, and Build drops
// destroyed ones at each scene load.
var controllers = new List<Animator>();
// Roots built since the last Open; Open empties the list, so each root is switched on once.
var roots = new List<GameObject>();
// Null until Build makes MainMenu; Press and Show dereference it with no check.
MainMenuManager menu = null;

string home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
// The first argument overrides the folder; otherwise it is CatGame under LocalApplicationData, or
// under the temp folder when the platform reports that folder as an empty string.
Application.persistentDataPath = args.Length > 0 ? args[0] : Path.Combine(home == "" ? Path.GetTempPath() : home, "CatGame");
Console.WriteLine("progress folder: " + Application.persistentDataPath);
// Scene loads come back to Build with the scene's name.
EngineHost.SceneBuilder = Build;
// The animator controllers' transitions: a Hide trigger plays Hide; an animator switched off starts again from Idle.
EngineHost.Tick += () =>
{
    // Iterates a copy so the list may change during the pass; a destroyed animator tests false and
    // is skipped. The trigger is reset in both branches so it fires once and is not still pending
    // when a switched-off animator comes back.
    foreach (var a in controllers.ToArray())
        if (!a) continue;
        else if (!a.isActiveAndEnabled) { a.ResetTrigger(Hide); a.SetState("Idle"); }
        else if (a.GetBool(Hide)) { a.ResetTrigger(Hide); a.SetState(Hide); }
};

// The boot scene: the update manager, the game setup, and the logo whose animation goes on to the main menu.
Root("UpdateManager").AddComponent<UpdateManager>();
// Uses the same Missions formula as the level buttons; chapter 1 level 1 gives 10 hinkali, 3 bugs,
// finish under 2.
Root("GameSetup").AddComponent<GameSetup>().firstLevelMission = Missions(1, 1);
var logo = Root("Logo").AddComponent<Animator>();
// The logo state lasts one second, and at its end the animator moves to End.
Clip(logo, "Logo", a => a.SetState("End"), 1f);
logo.AddBehaviour<LoadMainMenu>("Logo");
// Open wakes the boot roots; the frames then let the logo play and the main menu load before the
// first print.
Open();
Settle();
Show();

string line;
while ((line = Console.ReadLine()) != null)
{
    // A null separator array splits on whitespace and empty entries are dropped, so "  ShowOptions
    // 2 " gives two words.
    var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
    int n = 0;
    if (words.Length == 0) continue;
    Console.WriteLine("> " + string.Join(" ", words));
    // n stays 0 without a second word; a second word that is not an int skips the line unpressed,
    // and words past the second are ignored.
    if (words.Length > 1 && !int.TryParse(words[1], out n)) { Console.WriteLine("not a number: " + words[1]); continue; }
    // A button's handler that throws is logged, as the engine does, and the game runs on.
    try { Press(words[0], n); }
    catch (Exception e) { Debug.LogException(e is TargetInvocationException ? e.InnerException : e); }
    // Frames run even after a failed press, so animations it started still finish.
    Settle();
    // Quitting is seen only through the engine log; the loop stops before printing a view.
    if (EngineHost.Log.Contains("Application.Quit")) { Console.WriteLine("the game quits"); break; }
    Show();
}
// Lines from Debug.LogException and error logs both count toward the exit code.
int errors = EngineHost.Log.Count(l => l.StartsWith("Exception: ") || l.StartsWith("Error: "));
if (errors > 0) Console.WriteLine(errors + " errors logged");
return errors > 0 ? 1 : 0;

// A button: the manager's public method of that name; levels, chapters, play, dialogs through their buttons; back is Escape.
void Press(string button, int n)
{
    var dialogs = menu.confirmationManager;
    // -1 for every name not in shows, such as back, yes or PlayLevel.
    int viewIndex = Array.IndexOf(shows, button);
    if (button == "back") Input.PressKey(KeyCode.Escape);
    else if (button == "yes" || button == "no")
    {
        // When the confirmation dialog is not up, the unlocked-chapter dialog is taken even if
        // hidden, and Click then reports it as not shown. That dialog has no no button, so "no" on
        // it passes null to Click.
        var dialog = dialogs.confirmationDialogUI.gameObject.activeInHierarchy ? dialogs.confirmationDialogUI : dialogs.unlockedChapterDialogUI;
        Click(button == "yes" ? dialog.yesButton : dialog.noButton);
    }
    else if (button == "UnlockAll") menu.optionsView.GetComponent<OptionsMenuManager>().UnlockAll();
    else if (button == "PlayLevel") Click(menu.playButton.GetComponent<Button>());
    else if (button == "SetPlayButtonPosAndShowMissions") Click(Levels().Where(l => l.lvlIndex == n).Select(l => l.unlockedImage.GetComponent<Button>()).FirstOrDefault());
    else if (button == "ShowLevelSelect" && n > 0)
    {
        // A locked chapter's lock covers its button.
        var c = n <= 6 ? menu.chaptersArray[n - 1] : null;
        // Example: "ShowLevelSelect 6" clicks chapter 6 only once its lock object is off;
        // "ShowLevelSelect 7" finds no chapter and prints that the button is not shown; n of 0 or
        // less falls through to the later branches.
        Click(c && !c.lockedRect.gameObject.activeSelf ? c.GetComponent<Button>() : null);
    }
    else if (viewIndex >= 0 && menu.currentView == menu.transform.Find(views[viewIndex]).gameObject) Console.WriteLine("that view is shown already");
    else
    {
        // DeclaredOnly excludes inherited methods, and Type.EmptyTypes picks the parameterless
        // overload, so ShowLevelSelect(ChapterUI) is never chosen here. Invoke wraps a thrown
        // exception in TargetInvocationException, which the input loop unwraps before logging.
        var method = typeof(MainMenuManager).GetMethod(button, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
        if (method == null) Console.WriteLine("no such button: " + button);
        else method.Invoke(menu, null);
    }
}

void Click(Button b)
{
    // A null or destroyed button tests false; one under an inactive parent or not interactable is
    // treated as unreachable, like on screen.
    if (b && b.gameObject.activeInHierarchy && b.interactable) b.onClick.Invoke();
    else Console.WriteLine("that button is not shown");
}

// Frames enough for a hide, a show, a scene load and the menu's return.
void Settle() { for (int i = 0; i < 240; i++) EngineHost.Frame(); }

// The chapter whose level list is active in the hierarchy, or null when none is, as on the chapter
// select view.
ChapterUI ShownChapter() => Array.Find(menu.chaptersArray, x => x.levelsParent.gameObject.activeInHierarchy);
// Gives an empty array rather than null when no chapter is shown, so callers enumerate it
// directly.
LevelUI[] Levels() => ShownChapter()?.levelsParent.GetComponentsInChildren<LevelUI>() ?? new LevelUI[0];

// Prints the view shown and what it shows, read off its objects.
void Show()
{
    var m = menu;
    var view = m.currentView;
    Console.WriteLine("view: " + (view ? view.name : "none"));
    // Views are compared by their GameObject fields on the manager, not by name.
    if (view == m.chapterSelectView)
    {
        Console.WriteLine("  centred: " + view.GetComponent<ChapterSelectorUI>().chapterName.text);
        foreach (var c in m.chaptersArray)
            Console.WriteLine("  " + c.chapterName + ": " + (!c.lockedRect.gameObject.activeSelf ? "unlocked, stars " + c.starsCount.text
                : "locked" + (c.lockedText && c.lockedText.text != "" ? ", " + c.lockedText.text + " (" + c.starsUnlockCount.text + ")" : "")));
    }
    else if (view == m.levelSelectView)
    {
        // Prints only the indent when no chapter's levels are active.
        Console.WriteLine("  " + ShownChapter()?.chapterName);
        // A level is marked for play when the active play button has the same world x as that
        // level; stars are the active star images out of three.
        foreach (var l in Levels())
            Console.WriteLine("  level " + l.lvlIndex + ": " + (l.unlockedImage.gameObject.activeSelf ? "unlocked" : "locked")
                + (l.starParent.gameObject.activeSelf ? ", stars " + l.stars.Count(s => s.gameObject.activeSelf) + "/3" : "")
                + (m.playButton.gameObject.activeSelf && m.playButton.position.x == l.transform.position.x ? "  <- play" : ""));
        // The mission lines appear only while the missions element is active, after a level has
        // been picked.
        if (m.missionsParent.gameObject.activeSelf)
            foreach (var t in m.missionsParent.GetComponent<MissionsUI>().missionsText) Console.WriteLine("  mission: " + t.text);
    }
    else if (view == m.characterView)
        Console.WriteLine("  " + string.Join(", ", view.GetComponentsInChildren<CharacterUI>().Select(c => c.name
            + (c.unlockedCharacter.activeSelf ? " (" + c.selectedText.GetComponent<Text>().text + ")" : " locked"))));
    else if (view == m.friendsView)
    {
        var friends = view.GetComponentsInChildren<FriendUI>();
        // Counts friends whose unlocked object is active against all FriendUI under the view.
        Console.WriteLine("  friends unlocked: " + friends.Count(x => x.unlockedCharacter.activeSelf) + "/" + friends.Length);
    }
    // Both dialogs are checked whatever the view; a dialog built without a no button prints [yes]
    // only.
    foreach (var d in new[] { m.confirmationManager.confirmationDialogUI, m.confirmationManager.unlockedChapterDialogUI })
        if (d.gameObject.activeInHierarchy) Console.WriteLine("dialog: " + d.message.text + (d.noButton ? " [yes/no]" : " [yes]"));
}

// The state gets no motion; a ClipEnd is added only with an end action, and it runs that action
// once the state has played for length seconds, 0.5 by default.
void Clip(Animator a, string state, Action<Animator> end, float length = 0.5f)
{
    a.AddState(state, null, length);
    if (end != null) a.AddBehaviour<ClipEnd>(state).end = end;
}

// Each controller starts in Idle and is registered so the Tick handler can play its Hide and reset
// it when switched off.
Animator Controller(GameObject g)
{
    var a = g.AddComponent<Animator>();
    a.AddState("Idle");
    controllers.Add(a);
    return a;
}

// An element whose Hide clip ends in its AutoDisableObject (it switches itself off).
RectTransform Hider(string name, Component parent)
{
    var g = Go(name, parent, false);
    // Returning to Idle at the end lets a later Hide trigger replay the clip from its start.
    Clip(Controller(g), Hide, x => x.SetState("Idle"));
    g.GetComponent<Animator>().AddBehaviour<AutoDisableObject>(Hide);
    return (RectTransform)g.transform;
}

// A menu view: FadeIn (its event, if any, at its end) and FadeOut (SHow at its end), taken by its AnimatorEventsManager.
GameObject View(string name, Component parent, string shownEvent)
{
    var g = Go(name, parent, false);
    var a = Controller(g);
    // Build gives a shown event only to levelSelectView (ShowLevelSelectElemets); for other views
    // FadeIn gets no ClipEnd and so raises nothing.
    Clip(a, "FadeIn", shownEvent == null ? null : x => x.gameObject.SendMessage(shownEvent));
    // SendMessage delivers SHow to components on the view's own object, such as the
    // AnimatorEventsManager added next.
    Clip(a, "FadeOut", x => x.gameObject.SendMessage("SHow"));
    g.AddComponent<AnimatorEventsManager>();
    return g;
}

// A scene root, built inactive and switched on by Open once wired.
GameObject Root(string name)
{
    var g = new GameObject(name);
    g.SetActive(false);
    roots.Add(g);
    return g;
}

// Clearing means roots from a later Build are woken by that Build's own Open, and boot roots are
// not toggled again.
void Open() { foreach (var g in roots) g.SetActive(true); roots.Clear(); }

// A UI object at x under the parent (a GameObject or a component's object).
GameObject Go(string name, UnityEngine.Object parent, bool active = true, float x = 0)
{
    var g = new GameObject(name);
    g.AddComponent<RectTransform>();
    // The parent must be a GameObject or a Component, or the cast throws; worldPositionStays false
    // keeps the local position set next.
    g.transform.SetParent(parent is GameObject p ? p.transform : ((Component)parent).transform, false);
    g.transform.localPosition = new Vector3(x, 0, 0);
    g.SetActive(active);
    return g;
}

// With active false the component is added to an inactive object and does not wake until something
// switches it on.
T Add<T>(string name, UnityEngine.Object parent, bool active = true, float x = 0) where T : Component => Go(name, parent, active, x).AddComponent<T>();

Slider Slider(string name, Component parent, float min, float max) { var s = Add<Slider>(name, parent); s.minValue = min; s.maxValue = max; return s; }

// A ScrollRect with its snap script T on a child "scroll"; returns its content.
RectTransform Scroll<T>(Component parent) where T : ScrollRectSnap
{
    // content is a child of the scroll object, so content.parent leads back to the snap script and
    // ScrollRect, as Build relies on.
    var r = Add<ScrollRect>("scroll", parent);
    r.gameObject.AddComponent<T>();
    return r.content = Add<RectTransform>("content", r);
}

// Color times a float scales all four channels, so gray (0.5, 0.5, 0.5, 1) pairs with (0.25, 0.25,
// 0.25, 0.5).
ColorInfo Colors(Color c) => new ColorInfo { colors = new[] { c, c * 0.5f } };

MissionInfo Mission(MissionType type, int value) => new MissionInfo { missionType = type, missionValue = value };
// Chapter 2 level 4 gives 30 hinkali, 6 candies (even chapter) and finish under 3; chapter 6 level
// 5 gives 55 hinkali, 7 pumpkins and finish under 3, since 5 / 4 is 1 in integer division.
MissionInfo[] Missions(int chapter, int level) => new[] { Mission(MissionType.COLLECT_HINKALI, 5 * (chapter + level)),
    Mission(chapter == 6 ? MissionType.COLLECT_PUMPKINS : chapter % 2 == 0 ? MissionType.COLLECT_CANDIES : MissionType.COLLECT_BUGS, 2 + level),
    Mission(MissionType.FINISH_UNDER, 2 + level / 4) };

ConfirmationDialogUI Dialog(string name, GameObject parent, bool withNo, string text)
{
    // Built inactive; with withNo false noButton stays unset, which Press and Show read as a
    // yes-only dialog.
    var d = Add<ConfirmationDialogUI>(name, parent, false);
    d.yesButton = Add<Button>("yes", d);
    if (withNo) d.noButton = Add<Button>("no", d);
    d.message = Add<Text>("message", d);
    d.message.text = text;
    return d;
}

// The engine's scene load: MainMenu is built here; other scenes (levels, stories) are not, and go back to the menu.
void Build(string scene)
{
    // Animators destroyed with the previous scene are dropped before anything new is registered.
    controllers.RemoveAll(a => !a);
    if (scene != "MainMenu")
    {
        Console.WriteLine("scene loaded: " + scene + " (not built by this start; back to MainMenu)");
        // Any other scene loads MainMenu again at once, so play always returns to the menu.
        SceneManager.LoadScene("MainMenu");
        return;
    }
    // The camera with the menu music, and the background canvas it draws.
    var cam = Root("Main Camera").AddComponent<Camera>();
    // The MainCamera tag lets Camera.main find this camera.
    cam.tag = "MainCamera";
    cam.gameObject.AddComponent<AudioSource>().loop = true;
    var canvas = Root("MenuCanvas").AddComponent<Canvas>();
    canvas.renderMode = RenderMode.ScreenSpaceCamera; canvas.worldCamera = cam;
    var bg = Add<AnimatedBackground>("Background", canvas);
    var images = Add<AnimatedImageUI>("images", bg);
    images.images = new[] { Add<Image>("top", images), Add<Image>("bottom", images) };
    bg.backgroundImages = new[] { images };
    bg.particleSystems = new[] { Add<ParticleSystem>("particles", bg).gameObject.AddComponent<AnimateParticles>() };
    bg.mainMenuColors = Colors(Color.gray); bg.instagramColors = Colors(Color.blue); bg.characterSelectColors = Colors(Color.yellow);
    bg.friendsColors = Colors(Color.green); bg.achievementsColors = Colors(Color.red);
    // Chapter c gets the colour (c/6, 0.5, 1 - c/6); chapter 3 gives (0.5, 0.5, 0.5).
    bg.chaptersColorsInfo = Enumerable.Range(1, 6).Select(c => new ChapterColorInfo { chapterID = (ChapterID)c, colorInfo = Colors(new Color(c / 6f, 0.5f, 1 - c / 6f)) }).ToList();

    // The menu canvas: the manager with its views, the level select elements, the dialogs.
    var ui = Root("UI");
    ui.AddComponent<Canvas>();
    // menu is set before the views are built, so it points at this scene's manager from here on.
    var m = menu = Add<MainMenuManager>("MainMenu", ui);
    m.gameObject.AddComponent<AudioSource>();
    // Each name in views must be a public field of MainMenuManager; GetField returns null
    // otherwise and SetValue throws.
    foreach (var n in views) typeof(MainMenuManager).GetField(n).SetValue(m, View(n, m, n == "levelSelectView" ? "ShowLevelSelectElemets" : null));
    m.defaultView = m.mainMenuView;
    m.animatedBackground = bg;
    m.playButton = Hider("playButton", m);
    m.playButton.gameObject.AddComponent<Button>().onClick.AddPersistentListener(m.PlayLevel);
    m.catBack = Hider("catBack", m);
    m.missionsParent = Hider("missions", m);
    var missions = m.missionsParent.gameObject.AddComponent<MissionsUI>();
    missions.missionsText = Enumerable.Range(1, 3).Select(i => Add<Text>("mission" + i, missions)).ToArray();
    missions.missionsCompletedStatus = Enumerable.Range(1, 3).Select(i => Add<Image>("status" + i, missions)).ToArray();
    m.additionalButtons = Hider("additionalButtons", m);

    var dialogs = m.confirmationManager = Add<ConfirmationDialogsManager>("Dialogs", ui);
    var panel = Go("dialogs", dialogs, false);
    // At the end of ConfirmationOut every dialog under the panel is switched off and the animator
    // returns to Idle, while AutoDisableObject on that state switches the panel off.
    Clip(dialogs.dialogsAnimator = Controller(panel), "ConfirmationOut", x =>
    {
        for (int i = 0; i < x.transform.childCount; i++) x.transform.GetChild(i).gameObject.SetActive(false);
        x.SetState("Idle");
    });
    dialogs.dialogsAnimator.AddBehaviour<AutoDisableObject>("ConfirmationOut");
    dialogs.confirmationDialogUI = Dialog("confirmation", panel, true, "Reset all progress?");
    dialogs.unlockedChapterDialogUI = Dialog("unlocked", panel, false, "");

    var main = m.mainMenuView.AddComponent<MainMenuUI>();
    main.instagramNotification = Go("photoBadge", main, false); main.newFriendNotification = Go("friendBadge", main, false);

    // Chapter select: a ChapterUI a chapter; each chapter's LevelSelectorUI (five LevelUI) sits beside the views.
    var chapters = m.chapterSelectView.AddComponent<ChapterSelectorUI>();
    chapters.chapterName = Add<Text>("chapterName", chapters);
    var content = Scroll<ScrollRectChapterSelect>(chapters);
    var snap = content.parent.GetComponent<ScrollRectChapterSelect>();
    snap.leftButton = Add<Image>("left", chapters); snap.rightButton = Add<Image>("right", chapters);
    m.chaptersArray = new ChapterUI[6];
    for (int c = 1; c <= 6; c++)
    {
        // Chapters sit 600 apart: chapter 1 at x 0, chapter 6 at 3000.
        var ch = m.chaptersArray[c - 1] = Add<ChapterUI>("chapter" + c, content, true, 600 * (c - 1));
        // Only chapter 6 needs stars, 60, and only it gets the locked text and star count objects.
        ch.chapterName = "Chapter " + c; ch.chapterIndex = (ChapterID)c; ch.starsToUnlock = c == 6 ? 60 : 0;
        ch.baseAnimator = Add<Animator>("base", ch);
        ch.starsCount = Add<Text>("stars", ch.baseAnimator);
        ch.lockedRect = Add<RectTransform>("locked", ch);
        if (c == 6) { ch.lockedText = Add<Text>("lockedText", ch.lockedRect); ch.starsUnlockCount = Add<Text>("starsUnlockCount", ch.lockedRect); }
        // ch is declared inside the loop body, so each listener captures its own chapter; the loop
        // variable c is shared by all iterations.
        ch.gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => m.ShowLevelSelect(ch));
        // Each chapter's level list is a hidden child of the manager, beside the views, not of its
        // chapter.
        ch.levelsParent = Hider("levels" + c, m).gameObject.AddComponent<LevelSelectorUI>();
        for (int l = 1; l <= 5; l++)
        {
            // Levels 1 to 5 sit at x -400, -200, 0, 200 and 400.
            var lv = Add<LevelUI>("level" + l, ch.levelsParent, true, 200 * l - 600);
            lv.lvlIndex = l; lv.missions = Missions(c, l);
            lv.lockedImage = Add<Image>("locked", lv); lv.unlockedImage = Add<Image>("unlocked", lv);
            // lv is fresh each iteration, so each button passes its own level.
            lv.unlockedImage.gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => m.SetPlayButtonPosAndShowMissions(lv));
            lv.starParent = Add<RectTransform>("stars", lv);
            // Stars start inactive, so a level shows no stars until something switches them on.
            lv.stars = Enumerable.Range(1, 3).Select(s => Add<Image>("star" + s, lv.starParent, false)).ToArray();
        }
    }

    var loading = m.loadingView.AddComponent<LoadingScreen>();
    m.loadingView.AddComponent<Image>();
    loading.mainCanvas = canvas; loading.waitTime = 1f;
    loading.rotatingImage = Add<Image>("rotating", loading); loading.loadingProgressText = Add<Text>("progress", loading);

    // Options: the root menu and its sound, controls and language panels.
    var options = m.optionsView.AddComponent<OptionsMenuManager>();
    options.returnButton = Add<Button>("return", options);
    // The options return button goes back through ShowChapterOrLevelSelect.
    options.returnButton.onClick.AddPersistentListener(m.ShowChapterOrLevelSelect);
    var sound = Add<SoundOptionsUI>("sound", options);
    // Music and effects sliders run from -30 to 0.
    sound.musicSlider = Slider("music", sound, -30, 0); sound.sfxSlider = Slider("sfx", sound, -30, 0);
    var controls = Add<ControlsOptionsUI>("controls", options);
    controls.accelerometerSlider = Slider("tilt", controls, 0, 1);
    controls.buttonsSlider = Slider("buttons", controls, 0, 1);
    controls.newControlSystemButton = Slider("new control system", controls, 0, 1);
    var languages = Add<LanguageOptionsUI>("languages", options);
    var items = new[] { SystemLanguage.English, SystemLanguage.Russian }.Select(l =>
    {
        var item = Add<LanguageItemUI>(l.ToString(), languages);
        item.language = l;
        item.isSelectedObject = Go("selected", item, false);
        item.gameObject.AddComponent<Button>().onClick.AddPersistentListener(() => languages.SelectLanguage(item));
        return item;
    }).ToArray();
    // _languages is non-public, so it is set through reflection; the call throws if the field is
    // absent.
    typeof(LanguageOptionsUI).GetField("_languages", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(languages, items);

    // Characters: one a CharacterType; SUSHI_CAT..BLACK_CAT come with 13 stars in chapters 1..4.
    var cats = m.characterView.AddComponent<CharacterSelectorUI>();
    cats.facebookURL = "https://www.facebook.com/";
    content = Scroll<ScrollRectCharacterSelect>(cats);
    foreach (CharacterSelectController.CharacterType t in Enum.GetValues(typeof(CharacterSelectController.CharacterType)))
    {
        // Characters sit 400 apart by their enum value.
        var cat = Add<CharacterUI>(t.ToString(), content, true, 400 * (int)t);
        cat.characterType = t;
        // Types 1 to 4 check the chapter with the same number; every other type checks
        // ChapterID.NONE.
        cat.checkChapterID = (int)t >= 1 && (int)t <= 4 ? (ChapterID)(int)t : ChapterID.NONE;
        cat.unlockedCharacter = Add<Button>("unlocked", cat).gameObject; cat.lockedCharacter = Add<Button>("locked", cat).gameObject;
        cat.glowImage = Add<Image>("glow", cat, false).gameObject;
        cat.selectedText = Add<Text>("selected", cat.unlockedCharacter).gameObject.AddComponent<LocalizedText>();
        cat.selectStateImage = Add<Image>("state", cat.unlockedCharacter);
        cat.catAnimator = Add<Animator>("cat", cat.unlockedCharacter);
        // cat is per iteration, so each button selects its own character.
        cat.unlockedCharacter.GetComponent<Button>().onClick.AddPersistentListener(() => cats.SelectCharacter(cat));
    }

    // Friends: an intro page, then a page a friend.
    var friends = m.friendsView.AddComponent<FriendsSelectorUI>();
    content = Scroll<ScrollRectFriendSelect>(friends);
    Add<RectTransform>("intro", content);
    foreach (MyFriendsManager.FriendType f in Enum.GetValues(typeof(MyFriendsManager.FriendType)))
    {
        // NONE gets no page; the intro stays at x 0 and friend f sits at 500 times (f + 1).
        if (f == MyFriendsManager.FriendType.NONE) continue;
        var fr = Add<FriendUI>(f.ToString(), content, true, 500 * ((int)f + 1));
        // friendName is the lowercased enum name followed by _name.
        fr.friendType = f; fr.friendName = f.ToString().ToLower() + "_name";
        fr.unlockedCharacter = Go("unlocked", fr); fr.lockedCharacter = Go("locked", fr);
        fr.glowImage = Add<Image>("glow", fr, false).gameObject;
        fr.friendSprite = Add<Image>("sprite", fr.unlockedCharacter);
    }

    // Photo feed: a header page, then the photos made from the prefab; the feed switches snapping on.
    var photo = EngineHost.Prefab("photo").AddComponent<RectTransform>();
    // The photo's parts are added to the prefab object, so every photo made from it has them.
    var shot = photo.gameObject.AddComponent<ScreenshotProperties>();
    shot.image = Add<RawImage>("image", shot); shot.screenshotName = Add<Text>("name", shot); shot.screenshotDescription = Add<Text>("tags", shot);
    var feed = m.catstagramView.AddComponent<InstagramUI>();
    feed.instagramPrefab = photo;
    content = Scroll<ScrollRectInstagramSelect>(feed);
    feed.scrollRect = content.parent.GetComponent<ScrollRect>();
    feed.scrollRect.GetComponent<ScrollRectInstagramSelect>().enabled = false;
    Add<RectTransform>("header", content);

    // Achievements: the sign-in states and an entry an achievement the game is set up with.
    var ach = m.achievementView.AddComponent<AchievementManagerUI>();
    ach.connectedState = Go("connected", ach); ach.disconnectedState = Go("disconnected", ach);
    content = Scroll<ScrollRectAchievements>(ach);
    // One entry per achievement in the settings, named and keyed by its Id.
    foreach (var a in UltimateMobileSettings.Instance.Achievements)
    {
        var e = Add<AchievementUI>(a.Id, content);
        e.achievementID = a.Id; e.achievementProgress = Add<Text>("progress", e);
        e.lockedAchievement = Go("locked", e); e.unlockedAchievement = Go("unlocked", e);
    }

    var about = m.aboutUsView.AddComponent<AboutUs>();
    about.facebookURL = "https://facebook.com/"; about.twitterURL = "https://twitter.com/";
    about.instagramURL = "https://instagram.com/"; about.webSiteURL = "https://example.com/";
    // Open runs last, so the menu's roots wake only once everything above is wired.
    Open();
}

/// <summary>A clip on an animator state: at its end (the state's length) it does what its events and keyed properties do.</summary>
public class ClipEnd : StateMachineBehaviour
{
    public Action<Animator> end;
    float elapsed;
    /// <summary>
    /// Re-entering the state resets the timer, so each entry can end once again.
    /// </summary>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { elapsed = 0f; }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Scaled deltaTime builds up until it reaches the state's length.
        if ((elapsed += Time.deltaTime) < stateInfo.length) return;
        // Negative infinity keeps elapsed below the length from then on, so end runs once per
        // entry.
        elapsed = float.NegativeInfinity;
        end(animator);
    }
}
