/*
 * Story loading screen that sends the player to the main menu when the story was opened from
 * there, and records the first showing of the story.
 */
using UnityEngine;

public class StoryLoadingScreen : LoadingScreen 
{
    public override void OnEnable()
    {
        // This is set before base.OnEnable so that the base uses the replaced name.
        levelName = GameSettingsManager.IsStoryLoadedFromMainMenu ? "MainMenu" : levelName;
        base.OnEnable();
        if (!GameSettingsManager.Instance.IsFirstStoryShown)
        {
            GameSettingsManager.Instance.SetFirstStoryIsShown();
            if (!GameSettingsManager.IsStoryLoadedFromMainMenu)
                GameSettingsManager.IsStoryLoadedFromMainMenu = true;
        }           
    }
}
