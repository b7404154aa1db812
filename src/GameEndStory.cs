/*
 * Both buttons activate the loading screen through SkipAllStory. RestartLevel first sets its
 * levelName to the active scene's name.
 */
using UnityEngine.SceneManagement;

public class GameEndStory : StoryManager {

    public void ReturnToMainMenu()
    {
        SkipAllStory();
    }

    public void RestartLevel()
    {
        loadingScreen.GetComponent<LoadingScreen>().levelName = SceneManager.GetActiveScene().name;
        SkipAllStory();
    }
}
