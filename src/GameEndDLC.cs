/*
 * After the shared end fade, records the current chapter's end story as shown.
 */
using UnityEngine;

public class GameEndDLC : GameEndManager {

    public override void OnGameEnd()
    {
        base.OnGameEnd();
		GameSettingsManager.Instance.SetEndDLCStoryShown(ChaptersController.Instance.CurrentChapterIndex);
    }
}
