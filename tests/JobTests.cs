/*
 * Plays the game through scripted command strings handed to Run, as a player would, and checks the
 * resulting UI objects, PlayerPrefs and logged output. Each test begins with the launch's log
 * already in output, so the launch test can read it without running anything. Commands such as
 * "wait N", "swish", "rim", "ground", "tap", "show" and "call Type.Method" are chained in the
 * order a player would meet the screens. The waits between them let transitions finish, so
 * dropping one can leave a screen inactive when the next call or assertion runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job, played from the start as a player plays it.
/// </summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Opens the challenge list; it is either sent alone or used as the first step of a longer
    /// sequence.
    /// </summary>
    const string OpenChallenges = "call UIManager.CALLBACK_BUTTON_ShowChallenges";
    /// <summary>
    /// One whole normal game that ends back at home: a swish starts the timer, 15 seconds lets it
    /// run out, the ball grounds, the rewarded video is declined, and a tap closes game over. The
    /// AdsPlacement case takes the first 7 steps to stop just before that tap.
    /// </summary>
    static readonly string[] GameToGameOver = { StartGame, "wait 1", "swish", "wait 15", "ground", "call UIManager.CALLBACK_BUTTON_OnDeclineRewardedVideo", "wait 1", "tap", "wait 1" };

    /// <summary>
    /// The number is the slot's 1-based index text ("1" to "5"), not the list index, and the
    /// closing wait lets the challenge start before any ball command.
    /// </summary>
    static string[] LaunchChallenge(int number)
    {
        return new[] { OpenChallenges, "wait 1", "call ChallengeSlot#" + number + ".CALLBACK_BUTTON_OnClickChallenge", "call ChallengeUI.LaunchChallenge", "wait 1" };
    }

    /// <summary>
    /// Reads the first Ball found, so it only works while a game is running and a ball exists.
    /// </summary>
    static string BallSprite { get { return Engine.FindAll<Ball>()[0].GetComponent<BallSkin>().references.spriteRenderer.sprite.name; } }
    /// <summary>
    /// The sprite on the home screen's ball shows which skin is currently selected.
    /// </summary>
    static string HomeBall { get { return UI.homeBall.GetComponent<Image>().sprite.name; } }

    /// <summary>
    /// Each swish gets a one-second wait so it is scored before the next one; a count of 0 runs
    /// nothing.
    /// </summary>
    void Swishes(int count)
    {
        for (int i = 0; i < count; i++)
            Run("swish", "wait 1");
    }

    [Fact]
    public void Launch_ShowsTheHomeScreenAsksForTheBannerAndLogs()
    {
        // The log from the launch is read before any Run, because Run output is taken separately.
        string launch = output.ToString();
        Assert.Contains("Analytics: SetAppLaunchFirst", launch);
        Assert.Contains("AdManager: ShowBanner", launch);
        string shown = Run("show");
        Assert.Contains("bestScoreText \"<size=20>BEST SCORE</size> 0\"", shown);
        Assert.Contains("homeBall sprite basketball", shown);
        Assert.Contains("NoAdsButton", shown);
        Assert.DoesNotContain("settingsButtons", shown);
        // Only the basketball is unlocked out of three skins at launch, so a fill of 0.33 shows in
        // the dump; with all three unlocked the skin button reaches 1.
        Assert.Contains("buttonSprite fill 0.33", shown);
        // No challenge is done yet, so the challenge button is empty; one of five done makes it
        // 0.2.
        Assert.Equal(0f, UI.homeScreens[0].challengeHomeButton.references.buttonSprite.fillAmount);
    }

    [Fact]
    public void NormalGame_SwishesMultiplyAndTimeOutEndsWithANewBest()
    {
        Run(StartGame, "wait 1");
        // The first swish scores 2 and is labelled Great.
        Assert.Contains("\"Great\\n+2\"", Run("swish", "show"));
        Run("wait 1", "swish", "wait 1");
        string onFire = Run("swish", "wait 1", "show");
        // Swishes in a row double: 2 + 4 + 8 = 14, and the third one puts the ball on fire with
        // "Perfect x3".
        Assert.Equal(14, Score);
        Assert.Contains("chainPerfectText \"Perfect x3\"", onFire);
        Assert.Contains("ball basketball burning", onFire);
        Run("rim", "wait 1");
        // A rim shot adds 1 (14 + 1 = 15), breaks the chain, hides the chain text and puts the
        // ball back to its plain sprite.
        Assert.Equal(15, Score);
        Assert.False(UI.chainPerfectText.gameObject.activeSelf);
        Assert.Equal("basketball", BallSprite);
        Run("wait 12");
        // Time out only shows the notice; the game ends when the ball then grounds.
        Assert.True(UI.timeOutContainer.activeSelf);
        Run("ground");
        Assert.True(UI.rewardedVideoObject.activeSelf);
        // Leaving the rewarded video offer unanswered for 5.5 seconds lets it lapse into game
        // over, where the 15 is saved as the best.
        Run("wait 5.5");
        Assert.True(UI.gameOverObject.activeSelf);
        Assert.Equal(15, PlayerPrefs.GetInt("best"));
        Assert.Contains("BEST SCORE</size> 15", UI.bestScoreText.text);
        Run("wait 1", "tap", "wait 1");
        Assert.True(UI.homeObject.activeSelf);
        Assert.False(UI.gameOverObject.activeSelf);
    }

    [Fact]
    public void Continue_PutsTheBallBackWithAFullTimerOnlyOnce()
    {
        // Accepting the video must put the ball back near y = -3 (within 0.2) before physics takes
        // it again.
        Run(StartGame, "wait 1", "swish", "wait 12", "ground", "wait 1", "call UIManager.CALLBACK_BUTTON_OnAcceptRewardedVideo");
        Ball ball = Engine.FindAll<Ball>()[0];
        Assert.Equal(-3f, ball.transform.position.y, 0.2f);
        Run("wait 1");
        // After a second the ball is dynamic again and the timer has been refilled, so one
        // second's drain leaves it between 0.85 and 0.95.
        Assert.Equal(RigidbodyType2D.Dynamic, ball.references.rigid2d.bodyType);
        Assert.False(UI.timeOutContainer.activeSelf);
        Assert.InRange(UI.timerBar.anchorMax.x, 0.85f, 0.95f);
        // The continue is offered once per game: the second time out goes straight to game over
        // without the video offer.
        Run("wait 12", "ground", "wait 1");
        Assert.False(UI.rewardedVideoObject.activeSelf);
        Assert.True(UI.gameOverObject.activeSelf);
    }

    [Fact]
    public void Pause_FreezesTheGameUntilResumedAndQuitGoesHome()
    {
        // Quitting straight after starting still clears the game mode.
        Run(StartGame, "call UIManager.CALLBACK_BUTTON_PauseGame", "call UIManager.CALLBACK_BUTTON_QuitGame", "wait 1");
        Assert.Null(GameManager.instance.CurrentGameMode);
        Run(StartGame, "wait 1", "swish", "wait 1", "call UIManager.CALLBACK_BUTTON_PauseGame");
        // Bar and velocity are captured while paused so that five seconds and a tap can be shown
        // to change neither; a tap does not unpause.
        float bar = UI.timerBar.anchorMax.x;
        Vector2 velocity = Engine.FindAll<Ball>()[0].references.rigid2d.velocity;
        Run("wait 5", "tap");
        Assert.True(UI.pauseObject.activeSelf);
        Assert.Equal(bar, UI.timerBar.anchorMax.x);
        Assert.Equal(velocity, Engine.FindAll<Ball>()[0].references.rigid2d.velocity);
        Run("call UIManager.CALLBACK_BUTTON_UnpauseGame", "wait 1");
        // Only the unpause button restarts the timer's drain.
        Assert.True(UI.timerBar.anchorMax.x < bar);
        Run("call UIManager.CALLBACK_BUTTON_PauseGame", "call UIManager.CALLBACK_BUTTON_QuitGame", "wait 1");
        Assert.True(UI.homeObject.activeSelf);
        Assert.Null(GameManager.instance.CurrentGameMode);
    }

    [Fact]
    public void ChallengeList_ShowsNumberedSlotsAndTheirPopUps()
    {
        // No challenge is completed yet, so the progression reads 0/5.
        Assert.Contains("globalProgressionText \"0/5\"", Run(OpenChallenges, "wait 1", "show"));
        var slots = Engine.FindAll<ChallengeSlot>();
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, slots.Select(s => s.references.indexText.text));
        // Colours are compared as strings; slot 1 takes the easy pattern and slot 5 the hard one.
        Assert.Equal(slots[0].references.easyColorPattern.button.ToString(), slots[0].references.buttonImage1.color.ToString());
        Assert.Equal(slots[4].references.hardColorPattern.button.ToString(), slots[4].references.buttonImage1.color.ToString());
        // Clicking a slot fills the pop-up with that challenge's number and description before
        // anything is launched.
        Run("call ChallengeSlot#2.CALLBACK_BUTTON_OnClickChallenge");
        var popUp = UI.challengeObject.references;
        Assert.Equal("Challenge 2", popUp.challengeNumberText.text);
        Assert.Equal("Score <color=#FFB402FF>6</color> points, with no time limit.", popUp.challengeDescriptionText.text);
        Run("call UIManager.CALLBACK_BUTTON_HideChallenges", "wait 1");
        Assert.False(UI.challengeObject.gameObject.activeSelf);
        Assert.True(UI.homeObject.activeSelf);
    }

    [Fact]
    public void Challenge_FailureOffersTheRetryAndSuccessIsSaved()
    {
        // The first challenge reads "Score 10 points in 20 seconds", so its timer outlasts the 16
        // seconds here and no time out appears.
        Run(LaunchChallenge(1));
        Run("rim", "wait 15");
        Assert.False(UI.timeOutContainer.activeSelf);
        // Six more seconds pass the 20, and grounding the ball then fails the challenge with a
        // replay button offered.
        Run("wait 6", "ground", "wait 1");
        Assert.True(UI.challengeFailedObject.activeSelf);
        Assert.True(UI.challengeObject.references.replayButton.activeSelf);
        // After ten seconds the failed screen gives way to the challenge pop-up again.
        Run("wait 10");
        Assert.True(UI.challengeObject.gameObject.activeSelf);
        Run("call ChallengeUI.LaunchChallenge", "wait 1");
        // Three swishes score 2 + 4 + 8 = 14, which reaches the objective of 10.
        Swishes(3);
        Assert.True(UI.challengeSuccessObject.activeSelf);
        // Success is stored under the challenge's key, so it survives a relaunch.
        Assert.True(PlayerPrefs.HasKey("challenge_warm_up"));
        // One of five challenges done fills the home challenge button to 0.2.
        Assert.Equal(0.2f, UI.homeScreens[0].challengeHomeButton.references.buttonSprite.fillAmount, 3);
        Run("tap", "wait 1");
        // The tap goes back to the challenge list, where the text and bar show the same 1 of 5.
        Assert.Equal("1/5", UI.challengeObject.references.globalProgressionText.text);
        Assert.Equal(0.2f, UI.challengeObject.references.globalProgressionBar.anchorMax.x, 3);
    }

    [Fact]
    public void UntimedChallenge_HidesTheTimerBarWhileItRuns()
    {
        // The second challenge has no time limit, so the timer bar is hidden, and it plays with
        // the heavy ball.
        Run(LaunchChallenge(2));
        Assert.False(UI.timerBarContainer.gameObject.activeSelf);
        Assert.Equal("heavy ball", BallSprite);
        // Thirty seconds pass without a time out, then a second swish brings the score to 2 + 4 =
        // 6, the objective.
        Run("swish", "wait 30", "swish", "wait 1");
        Assert.True(UI.challengeSuccessObject.activeSelf);
        Run("wait 1", "tap", "wait 1");
        // Going home restores the timer bar for normal games.
        Assert.True(UI.timerBarContainer.gameObject.activeSelf);
    }

    [Fact]
    public void EndlessChallenge_TheBestSoFarIsTheObjective()
    {
        Run(OpenChallenges, "wait 1", "call ChallengeSlot#3.CALLBACK_BUTTON_OnClickChallenge");
        // The endless objective is the best score so far, 0 before any play.
        Assert.Contains(">0</color>", UI.challengeObject.references.challengeDescriptionText.text);
        // Three rims score 3, and the run ends at the time out; beating 0 counts as success.
        Run("call ChallengeUI.LaunchChallenge", "wait 1", "rim", "wait 1", "rim", "wait 1", "rim", "wait 12", "ground", "wait 1");
        Assert.True(UI.challengeSuccessObject.activeSelf);
        // The new best is saved under ChallengeEndless.
        Assert.Equal(3, PlayerPrefs.GetInt("ChallengeEndless"));
        // A second run scores only 1 against a best of 3 and fails, while the description now asks
        // for 3.
        Run("wait 1", "tap", "wait 1", "call ChallengeSlot#3.CALLBACK_BUTTON_OnClickChallenge", "call ChallengeUI.LaunchChallenge", "wait 1", "rim", "wait 12", "ground", "wait 1");
        Assert.True(UI.challengeFailedObject.activeSelf);
        Assert.Contains(">3</color>", UI.challengeObject.references.challengeDescriptionText.text);
    }

    [Fact]
    public void ChaosAndCrazyHoops_MoveTheHoopsAndGiveOnePointABasket()
    {
        // The fourth challenge gives one point a basket, so four swishes score 4 instead of
        // doubling.
        Run(LaunchChallenge(4));
        Swishes(4);
        Assert.Equal(4, Score);
        Hoop chaos = Program.HoopInPlay();
        // The chaos hoop is placed 1.5 to 4.5 units from the centre on either side and tilted.
        Assert.InRange(System.Math.Abs(chaos.transform.position.x), 1.5f, 4.5f);
        Assert.InRange(chaos.transform.rotation.eulerAngles.z, -30f, 29f);
        // One more swish and a tap precede opening the fifth challenge, where a single swish again
        // scores 1.
        Run("swish", "wait 1", "tap", "wait 1", "call ChallengeSlot#5.CALLBACK_BUTTON_OnClickChallenge", "call ChallengeUI.LaunchChallenge", "wait 1", "swish", "wait 1");
        Assert.Equal(1, Score);
        Hoop crazy = Program.HoopInPlay();
        Vector3 before = crazy.transform.position;
        Run("wait 1.5");
        // Positions are compared as strings; the crazy hoop must move on its own within 1.5
        // seconds and stay 1.5 to 3.5 units out.
        Assert.NotEqual(before.ToString(), crazy.transform.position.ToString());
        Assert.InRange(System.Math.Abs(crazy.transform.position.x), 1.5f, 3.5f);
    }

    [Fact]
    public void Skins_LockedShowTheirConditionTryingLastsOneGameAndTheChoiceIsKept()
    {
        // Opening the skins also fetches interstitials, and the locked lightning skin is drawn in
        // black.
        string opened = Run("call UIManager.CALLBACK_BUTTON_ShowSkins", "wait 1", "show");
        Assert.Contains("AdManager: FetchInterstitials", opened);
        Assert.Contains("lightning sprite lightning colour #000000FF", opened);
        Run("call SkinUI.CALLBACK_BUTTON_OnClickSkin 1");
        // Clicking a locked skin shows its unlock condition; clicking the unlocked basketball
        // hides it.
        Assert.Equal("Score 5 swishes.", UI.skinObject.references.unlockConditionText.text);
        Run("call SkinUI.CALLBACK_BUTTON_OnClickSkin 0");
        Assert.False(UI.skinObject.references.unlockConditionObject.activeSelf);
        Run("call SkinUI.CALLBACK_BUTTON_OnClickSkin 1");
        // Trying a locked skin uses it for the next game only.
        Run("call SkinUI.CALLBACK_BUTTON_TrySkin", "wait 1");
        Assert.Equal("lightning", BallSprite);
        Run("swish", "wait 15", "ground", "call UIManager.CALLBACK_BUTTON_OnDeclineRewardedVideo", "wait 2", "tap", "wait 1");
        // Once that game ends, home shows the basketball again because trying never selects the
        // skin.
        Assert.Equal("basketball", HomeBall);
        InventoryManager.instance.UnlockSkin("rainbow");
        // Clicking an unlocked skin selects it, and the choice is still there after a relaunch.
        Run("call UIManager.CALLBACK_BUTTON_ShowSkins", "wait 1", "call SkinUI.CALLBACK_BUTTON_OnClickSkin 2", "call UIManager.CALLBACK_BUTTON_HideSkins", "wait 1");
        Assert.Equal("rainbow", HomeBall);
        Launch();
        Assert.Equal("rainbow", HomeBall);
    }

    [Fact]
    public void Achievements_UnlockBallsWithANotificationThenPopUpsAtHome()
    {
        Run(StartGame, "wait 1");
        // Three swishes in a row unlock rainbow during play and show its notification.
        Swishes(3);
        Assert.True(UI.skinNotification.gameObject.activeSelf);
        Assert.Equal("rainbow", UI.skinNotificationImage.sprite.name);
        Run("rim", "wait 1");
        // The rim breaks the run, yet two more swishes unlock lightning, whose condition counts 5
        // swishes in total, not in a row.
        Swishes(2);
        Assert.True(InventoryManager.instance.IsSkinUnlocked("lightning"));
        Run("wait 12", "ground", "call UIManager.CALLBACK_BUTTON_OnDeclineRewardedVideo", "wait 2", "tap", "wait 1");
        // Skins unlocked in play queue their pop-ups for home, in unlock order: rainbow, then
        // lightning.
        Assert.Equal("rainbow", UI.skinPopUpSprite.sprite.name);
        Assert.Equal("Score 3 swishes in a row.", UI.skinPopUpDescription.text);
        // Each dismiss shows the next queued pop-up; after the last one the pop-up closes.
        Run("call UIManager.DismissSkinPopUp", "wait 1");
        Assert.Equal("lightning", UI.skinPopUpSprite.sprite.name);
        Run("call UIManager.DismissSkinPopUp", "wait 1");
        Assert.False(UI.skinPopUpObject.gameObject.activeSelf);
        // All three skins are now unlocked, so the skin button is full.
        Assert.Equal(1f, UI.homeScreens[0].skinHomeButton.references.buttonSprite.fillAmount);
    }

    [Fact]
    public void BallSkinsOnFire_BurnStrikeAndRainbow()
    {
        InventoryManager.instance.UnlockAllSkins();
        InventoryManager.instance.SelectSkin("lightning");
        Run(StartGame, "wait 1");
        Swishes(3);
        string burning = Run("show");
        // A lightning ball on fire raises bloom and vignette and spawns strike particles.
        Assert.Contains("ball lightning burning", burning);
        Assert.Contains("bloom 10 vignette 0.4", burning);
        Assert.Contains(Engine.FindAll<ParticleSystem>(), p => p.name == "lightning strike(Clone)");
        Run("call UIManager.CALLBACK_BUTTON_QuitGame", "wait 1");
        InventoryManager.instance.SelectSkin("rainbow");
        Run(StartGame, "wait 1");
        Swishes(3);
        SpriteRenderer sprite = Engine.FindAll<Ball>()[0].GetComponent<BallSkin>().references.spriteRenderer;
        Color first = sprite.color;
        Run("wait 0.15");
        // The rainbow ball on fire changes colour within 0.15 seconds.
        Assert.NotEqual(first.ToString(), sprite.color.ToString());
        Run("rim", "wait 1");
        // A rim ends the fire and puts the colour back to white.
        Assert.Equal(Color.white.ToString(), sprite.color.ToString());
    }

    [Fact]
    public void Settings_RowOpensAndClosesAndVibrationIsKept()
    {
        GameObject row = UI.homeScreens[0].settingsButtons;
        Run("call UIManager.CALLBACK_BUTTON_ToggleSettingsButtons", "wait 1");
        Assert.True(row.activeSelf);
        // While open, the row's second child sits at y = -105.
        Assert.Equal(-105f, ((RectTransform)row.transform.GetChild(1)).anchoredPosition.y, 3);
        Run("call UIManager.CALLBACK_BUTTON_ToggleSettingsButtons", "wait 1");
        Assert.False(row.activeSelf);
        Run("call UIManager.CALLBACK_BUTTON_ToggleVibration");
        // The vibration setting is saved, so it is still off after the relaunch and its button
        // shows the off sprite.
        Launch();
        Assert.False(GameManager.instance.enableVibrations);
        Assert.Contains("vibrationButtons sprite vibrationSpriteOff", Run("call UIManager.CALLBACK_BUTTON_ToggleSettingsButtons", "show"));
    }

    [Fact]
    public void NoAds_TheStoreAnswersUnpaidAndAPaidReceiptIsRefused()
    {
        // The store first declines the payment.
        Assert.Contains("PaymentDeclined", Run("call UIManager.CALLBACK_BUTTON_OnClickNoAds", "wait 2"));
        // With the payment accepted the receipt is still refused, so no ads stays off and the
        // button stays visible.
        StandInStore.Paid = true;
        Assert.Contains("Invalid receipt, not unlocking content", Run("call UIManager.CALLBACK_BUTTON_OnClickNoAds", "wait 2"));
        Assert.False(GameManager.instance.noAds);
        Assert.True(UI.homeScreens[0].NoAdsButton.gameObject.activeSelf);
        Assert.Contains("Not supported on this platform", Run("call UIManager.CALLBACK_BUTTON_OnClickRestoreIAP"));
    }

    [Fact]
    public void Ads_AnInterstitialOnceEnoughGamesAndSecondsHavePassed()
    {
        // After one game the count logged is 1 1 and no interstitial shows; the second game shows
        // one.
        string first = Run(GameToGameOver);
        Assert.Contains("CcClass: post_show_inter 1 1", first);
        Assert.DoesNotContain("ShowInterstitial", first);
        Assert.Contains("AdManager: ShowInterstitial", Run(GameToGameOver));
        // Opening the challenges fetches rewarded videos.
        Assert.Contains("AdManager: FetchVideos", Run(OpenChallenges, "wait 1"));
    }

    [Theory]
    [InlineData("NoAds")]
    [InlineData("AdsPlacement")]
    [InlineData("AdsFrequency")]
    [InlineData("Challenges")]
    [InlineData("CrossPromo_Square")]
    [InlineData("EasierSkins")]
    [InlineData("InfiniteSwish")]
    [InlineData("NoPostProcess")]
    [InlineData("NoVibration")]
    [InlineData("NormalModeTimerSpeed")]
    public void ABFeatures_ApplyAtLaunchForThePlayersGroup(string group)
    {
        // The group is taken from the generated ID: a group at index i of ABGroupList gets (i + 1)
        // * 5.
        PlayerPrefs.SetInt("mixpanelGeneratedID", 1);
        PlayerPrefs.SetInt("abtestGeneratedID", (AnalyticsManager.ABGroupList.IndexOf(group) + 1) * 5);
        // Clearing output leaves only the log of this launch.
        output.GetStringBuilder().Clear();
        Launch();
        Assert.Contains("FeatureManager : Apply test " + group, output.ToString());
        GameManager game = GameManager.instance;
        switch (group)
        {
            case "NoAds":
                Assert.True(game.noAds && game.noRewarded);
                Assert.False(UI.homeScreens[0].NoAdsButton.gameObject.activeSelf);
                break;
            case "AdsPlacement":
                Run(GameToGameOver);
                // In this group the interstitial moves to the tap that leaves game over, so the
                // first 7 steps show none.
                Assert.DoesNotContain("ShowInterstitial", Run(GameToGameOver.Take(7).ToArray()));
                Assert.Contains("AdManager: ShowInterstitial", Run("tap"));
                break;
            case "AdsFrequency":
                Assert.Equal(2, game.minGameCountBetweenFSAds);
                break;
            case "Challenges":
                Assert.True(UI.challengeButton.gameObject.activeSelf);
                break;
            case "CrossPromo_Square":
                Assert.True(game.enableCrossPromotion && UI.homeCompressedSquare.activeSelf);
                break;
            case "EasierSkins":
                Assert.Equal("Score 3 swishes.", AchievementManager.instance.GetAchievementForSkin("lightning").GetDescription());
                break;
            case "InfiniteSwish":
                Run(StartGame, "wait 1");
                Swishes(4);
                Assert.Equal(10, Score);
                break;
            case "NoPostProcess":
                Run("wait 1", "wait 1 20", StartGame);
                Assert.False(game.references.postProcessBehaviours[0].enabled);
                break;
            case "NoVibration":
                Assert.False(game.enableVibrations);
                break;
            case "NormalModeTimerSpeed":
                // The group changes the static speed increase of normal games.
                Assert.Equal(0.15f, NormalGameMode.timerSpeedIncrease);
                break;
        }
    }

    [Fact]
    public void TestWindow_OpensOnTheCodeAndItsControlsWork()
    {
        // Pressing this key sequence opens the test window, which also turns on no ads and unlocks
        // all three skins.
        foreach (char key in "745374537453")
            Run("call DebugManager.CALLBACK_BUTTON_PressKey " + key);
        DebugManager debug = DebugManager.instance;
        Assert.True(debug.references.testModeWindow.activeSelf);
        Assert.True(GameManager.instance.noAds);
        Assert.Equal(3, InventoryManager.instance.UnlockedSkinCount);
        Run("toggle scoreToggle", "toggle timerToggle", "toggle pauseToggle", "toggle adsSandboxToggle");
        Assert.False(UI.scoreContainer.gameObject.activeSelf || UI.timerBarContainer.gameObject.activeSelf);
        Assert.Equal(0f, UI.pauseButton.GetComponent<CanvasGroup>().alpha);
        Assert.True(PlayerPrefs.HasKey(DebugManager.PLAYER_PREFS_ADS_SANDBOX));
        // Perma swish and never swish exclude each other: turning on never swish turns perma swish
        // off.
        Run("toggle permaswishToggle", "toggle neverswishToggle");
        Assert.False(debug.PermaSwish);
        Assert.True(debug.NeverSwish);
        Run(StartGame, "wait 1", "swish", "wait 1");
        // With never swish on, a swish scores 1 as a rim would.
        Assert.Equal(1, Score);
        Run("toggle permaswishToggle", "rim", "wait 1");
        Assert.False(debug.NeverSwish);
        // Turning perma swish back on clears never swish, and a rim then counts as a swish: 1 + 2
        // = 3.
        Assert.Equal(3, Score);
        Run("call DebugManager.CALLBACK_INPUT_FIELD_SetBackgroundColor FF0000", "call DebugManager.CALLBACK_INPUT_FIELD_SetFireBloom 3");
        Assert.Equal(new Color(1f, 0f, 0f).ToString(), debug.references.backgroundCamera.backgroundColor.ToString());
        Assert.Equal(3f, UI.maxBloom);
        Run("call DebugManager.CALLBACK_INPUT_FIELD_SetBackgroundColor nothex", "call DebugManager.CALLBACK_INPUT_FIELD_SetFireBloom x");
        // Input that doesn't parse sets the background to #363636FF and the fire bloom to 10.
        Assert.Equal("#363636FF", debug.references.backgroundCamera.backgroundColor.ToString());
        Assert.Equal(10f, UI.maxBloom);
        Run("select abTestDropDown 18");
        Launch();
        // The group chosen in the dropdown is saved and applied at the next launch.
        Assert.Equal("NormalModeTimerSpeed", PlayerPrefs.GetString("ABGroupe"));
    }

    [Fact]
    public void CrossPromotion_TakesTheGroupsLayoutShowsAtHomeAndHidesInGames()
    {
        PlayerPrefs.SetInt("mixpanelGeneratedID", 1);
        PlayerPrefs.SetInt("abtestGeneratedID", 15);
        output.GetStringBuilder().Clear();
        Launch();
        // No cross promotion show model exists, so an error is logged, and the compressed 178
        // layout replaces the normal home.
        Assert.Contains("Analytics: LogCrossPromoError Show model is null", output.ToString());
        Assert.True(UI.homeCompressed178.activeSelf);
        Assert.False(UI.homeNormalObject.activeSelf);
        Assert.Equal(-275f, UI.bestScoreText.GetComponent<RectTransform>().anchoredPosition.y);
        GameObject background = GameObject.FindWithTag("CrossPromotionBackground");
        Assert.NotNull(background);
        // Starting a game shows the banner and hides the cross promotion background.
        Assert.Contains("AdManager: ShowBanner", Run(StartGame));
        Assert.False(background.activeSelf);

        // Without a saved group, calling Init again reactivates the same layout, placed at y =
        // -195.
        PlayerPrefs.DeleteKey("ABGroupe");
        UI.homeCompressed178.SetActive(false);
        CrossPromotionWrapper.instance.Init();
        Assert.True(UI.homeCompressed178.activeSelf);
        Assert.Equal(-195f, UI.homeCompressed178.GetComponent<RectTransform>().anchoredPosition.y);
    }
}
