using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void FirstLaunchShowsNewProfile()
    {
        TestGame.Start();
        TestGame.Run("wait 1");

        var gm = TestGame.Find<GameManager>();
        Assert.Equal(100, gm.playerData.coins);
        Assert.True(gm.playerData.swipeTutor);
        Assert.Equal(GuiState.Menu, TestGame.Find<GuiManager>().GetCurrentGuiState());
    }
}
