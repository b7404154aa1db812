/*
 * Loads the main menu instead once the first story has been shown.
 */
using UnityEngine;

public class LogoLoadingScreen : LoadingScreen {

	public override void OnEnable() {
		levelName = GameSettingsManager.Instance.IsFirstStoryShown ? "MainMenu" : levelName;
		base.OnEnable();
	}
}
