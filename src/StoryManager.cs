/*
 * Plays a story as a sequence of frames, each with its own expressions handed to the
 * AnimatedTextUI base. Advancing the expression index shows the next line, and DisableDialog moves
 * on to the next frame. Passing the last frame, or pressing Escape, activates the loading screen
 * through SkipAllStory.
 */
using UnityEngine;

public class StoryManager : AnimatedTextUI {
    public LoadingScreen loadingScreen;
    public FrameInfo[] frameInfos;

    private int CurrentFrameIndex
    {
        get { return _currentFrameIndex; }
        set
        {
            // Stepping one past the last frame ends the story and leaves the index unchanged; with
            // 3 frames, moving from 2 to 3 calls SkipAllStory.
            if (value == frameInfos.Length)
            {
                SkipAllStory();
                return;
            }
            if (_currentFrameIndex != value)
            {
                // Swaps the active frame object and loads that frame's expressions. It then resets
                // the expression index to -1, so SkipButton's increment lands on 0.
                frameInfos[_currentFrameIndex].frameObject.SetActive(false);
                _currentFrameIndex = value;
                frameInfos[_currentFrameIndex].frameObject.SetActive(true);
                expressions = frameInfos[_currentFrameIndex].expressions;
                CurrentExpressionIndex = -1;
                SkipButton();
            }
        }
    }
    private int _currentFrameIndex;

    public override void OnEnable()
    {
        // The current frame's expressions are assigned before base.OnEnable runs, then the
        // expression index is advanced once.
        expressions = frameInfos[_currentFrameIndex].expressions;
        base.OnEnable();
        CurrentExpressionIndex++;
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    private void Update () {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape is ignored in chapter 5, level 5 unless the story was opened from the
                // main menu.
                if (ChaptersController.Instance.CurrentChapterIndex == 5 && LevelsController.Instance.CurrentLevelIndex == 5 && !GameSettingsManager.IsStoryLoadedFromMainMenu)
                {
                    return;
                }
                SkipAllStory();
            }
    }

    public void SkipButton()
    {
        CurrentExpressionIndex++;
    }

    public override void DisableDialog()
    {
        // Each finished dialog moves to the next frame through the index setter.
        CurrentFrameIndex++;
    }

    public virtual void SkipAllStory()
    {
        loadingScreen.gameObject.SetActive(true);
    }
}
