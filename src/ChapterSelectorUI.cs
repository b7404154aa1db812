/*
 * Sets up chapter cards in a scrolling selector from ChaptersController progress. It shows a
 * locked overlay, star totals and, for CHAPTER_6, unlock text. Awake collects the child ChapterUI
 * cards before OnEnable configures them. Static drag events from ScrollRectChapterSelect then
 * freeze the dragged card. When dragging stops, they update the title and background and make an
 * unlocked card interactive again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterSelectorUI : MonoBehaviour
{
    public Text chapterName;
    ChapterUI[] _chaptersUI;
    AnimatedBackground _animatedBackground;

    void Awake()
    {
        _animatedBackground = FindObjectOfType<AnimatedBackground>();
        _chaptersUI = GetComponentsInChildren<ChapterUI>();

    }

    void OnEnable()
    {
        ScrollRectChapterSelect.OnStopDragging += OnStopDragging;
        ScrollRectChapterSelect.OnDragging += OnBeginDragging;
        ConfigureChaptersView();
    }

    void OnDisable()
    {
        ScrollRectChapterSelect.OnStopDragging -= OnStopDragging;
        ScrollRectChapterSelect.OnDragging -= OnBeginDragging;
    }

    void ConfigureChaptersView()
    {
        for (int i = 0; i < _chaptersUI.Length; i++)
        {
            // The locked overlay is active exactly when the chapter is not unlocked. Later steps
            // read that overlay state instead of asking the controller again.
            _chaptersUI[i].lockedRect.gameObject.SetActive(!ChaptersController.Instance.IsChapterUnlocked((int)_chaptersUI[i].chapterIndex));
            if (_chaptersUI[i].chapterIndex == ChapterID.CHAPTER_6)
            {
                if (_chaptersUI[i].lockedText && _chaptersUI[i].lockedRect.gameObject.activeSelf)
                {
                    // The localized template receives starsToUnlock and the localized name of the
                    // sixth chapter, whose key is built from its enum value.
                    _chaptersUI[i].lockedText.text = string.Format(LocalizationManager.Instance.LocalizedText("collect_to_unlock"), _chaptersUI[i].starsToUnlock, LocalizationManager.Instance.LocalizedText("chapter" + (int)ChapterID.CHAPTER_6 + "_name"));
                    if (_chaptersUI[i].starsUnlockCount)
                    {
                        // Shows the player's total stars against the requirement, e.g. 12 of 30
                        // gives "12/30".
                        _chaptersUI[i].starsUnlockCount.text = string.Format("{0}/{1}", GameSettingsManager.Instance.TotalStars.ToString(), _chaptersUI[i].starsToUnlock);
                    }
                }
            }

            // Locked cards hide their animated base, and the animator stays disabled until a drag
            // stops on the card.
            _chaptersUI[i].baseAnimator.gameObject.SetActive(!_chaptersUI[i].lockedRect.gameObject.activeSelf);
            _chaptersUI[i].baseAnimator.enabled = false;
            if (!_chaptersUI[i].lockedRect.gameObject.activeSelf)
            {
                _chaptersUI[i].StarsCount = ChaptersController.Instance.GetTotalStars((int)_chaptersUI[i].chapterIndex);
                
            }

        }
    }

    void OnBeginDragging(int chapter)
    {
        // The event's chapter number is used as a position in _chaptersUI, which follows child
        // order.
        if (_chaptersUI[chapter].lockedRect.gameObject.activeSelf)
        {
            return;
        }
        ChapterUI chapterUI = _chaptersUI[chapter];
        chapterUI.baseAnimator.enabled = false;
        chapterUI.GetComponent<Button>().interactable = false;
    }

    void OnStopDragging(int chapter)
    {
        ChapterUI chapterUI = _chaptersUI[chapter];
        
        chapterName.text = chapterUI.chapterName;
        _animatedBackground.ChapterColor(chapterUI.chapterIndex);
        // The title and background change even for a locked card. Only the re-enabling below is
        // skipped.
        if (chapterUI.lockedRect.gameObject.activeSelf)
        {
            return;
        }

        // This asks the controller about the position plus one, e.g. position 0 asks about chapter
        // 1.
        chapterUI.baseAnimator.enabled = ChaptersController.Instance.IsChapterUnlocked(chapter + 1);

        chapterUI.GetComponent<Button>().interactable = true;
    }
}
