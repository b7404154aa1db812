using UnityEngine;
using Xunit;

public class SmokeTest : GameTest
{
    [Fact]
    public void FirstRunLocksAndConnects()
    {
        var setup = Make<GameSetup>();
        EngineHost.Frame();
        Assert.True(ChaptersController.Instance.IsChapterUnlocked(1));
        Assert.False(ChaptersController.Instance.IsChapterUnlocked(2));
        Assert.Equal(UM_ConnectionState.CONNECTED, UM_GameServiceManager.Instance.ConnectionSate);
    }
}
