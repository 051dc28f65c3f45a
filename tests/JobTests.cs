using Xunit;

public class JobTests : GameTest
{
    [Fact]
    public void Launch_ShowsTheHomeScreen()
    {
        string shown = Run("show");
        Assert.Contains("bestScoreText \"<size=20>BEST SCORE</size> 0\"", shown);
        Assert.Contains("NoAdsButton", shown);
    }
}
