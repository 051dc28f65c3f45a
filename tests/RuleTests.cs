/*
 * Checks the rules under the scripted play by calling managers and game objects directly in the
 * scene the launch builds. Unity messages are sent to the ball by hand, object fields are set to
 * force a case, and the log of one call is captured with Said. Some steps still go through Run,
 * where time must pass between calls.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The rules that the jobs rest on, in the scene that the start builds.
/// </summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// Clears output first, so the returned text holds only what the action logged.
    /// </summary>
    string Said(System.Action action)
    {
        output.GetStringBuilder().Clear();
        action();
        return output.ToString();
    }

    [Fact]
    public void HoopsManager_HandsOutEachIdleHoopOnceThenNullUntilReset()
    {
        var handedOut = new List<Hoop>();
        Hoop hoop;
        // GetNextRight hands out a different idle hoop on each call and returns null once all four
        // are active.
        while ((hoop = HoopsManager.instance.GetNextRight()) != null)
        {
            Assert.DoesNotContain(hoop, handedOut);
            handedOut.Add(hoop);
        }
        Assert.Equal(4, handedOut.Count);
        // A hoop made inactive is handed out again, while the others stay active.
        handedOut[1].IsHoopActive = false;
        Assert.Same(handedOut[1], HoopsManager.instance.GetNextRight());
        Assert.Contains(handedOut, h => h.IsHoopActive);
        HoopsManager.instance.ResetPool();
        // After a reset the right pool reuses the same hoops, and the left pool gives hoops that
        // are not among them.
        Assert.Contains(HoopsManager.instance.GetNextRight(), handedOut);
        Assert.DoesNotContain(HoopsManager.instance.GetNextLeft(), handedOut);
    }

    [Fact]
    public void Ball_ScoresFallingOnlyOnceAHoopAndASwishNeedsNoPanelHitWithinTheDelay()
    {
        Run(StartGame, "wait 1");
        Hoop hoop = Program.HoopInPlay();
        Ball ball = Engine.FindAll<Ball>()[0];
        // Index 1 is the entry trigger and index 2 the panel, in the order the hoop's colliders
        // are returned.
        Collider2D enter = hoop.GetComponentsInChildren<Collider2D>()[1];
        Collider2D panel = hoop.GetComponentsInChildren<Collider2D>()[2];
        ball.references.rigid2d.velocity = new Vector2(0f, 3f);
        ball.gameObject.SendMessage("OnTriggerEnter2D", enter);
        ball.gameObject.SendMessage("OnTriggerExit2D", enter);
        // Passing through while rising doesn't score.
        Assert.Equal(0, Score);
        ball.references.rigid2d.velocity = new Vector2(0f, -3f);
        ball.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(panel));
        // The panel hit is older than the delay, so the falling pass scores a swish's 2.
        Run("wait 0.1");
        ball.gameObject.SendMessage("OnTriggerEnter2D", enter);
        ball.gameObject.SendMessage("OnTriggerExit2D", enter);
        Assert.Equal(2, Score);
        ball.gameObject.SendMessage("OnTriggerEnter2D", enter);
        ball.gameObject.SendMessage("OnTriggerExit2D", enter);
        // A second pass through the same hoop scores nothing.
        Assert.Equal(2, Score);
    }

    [Fact]
    public void ChallengeDescription_ColoursTheObjectiveByDifficultyAndFillsTheTime()
    {
        Challenge challenge = ChallengeManager.instance.ChallengeList[0];
        // Objectives are coloured by difficulty, and the time is written in.
        Assert.Equal("Score <color=#2AFFFFFF>10</color> points in 20 seconds.", challenge.GetDescription());
        challenge.difficulty = Challenge.Difficulty.Hard;
        challenge.Time = -1f;
        // A negative time leaves the {T} placeholder in the text.
        Assert.Equal("Score <color=#FF292BFF>10</color> points in {T} seconds.", challenge.GetDescription());
        challenge.Description = "NO_SUCH_PHRASE";
        // A description with no matching phrase yields null.
        Assert.Null(challenge.GetDescription());
    }

    [Fact]
    public void ChallengeEndless_OnlyBeatingTheBestAtTheStartIsANewBestAndASuccess()
    {
        PlayerPrefs.SetInt("ChallengeEndless", 2);
        Launch();
        Challenge endless = ChallengeManager.instance.ChallengeList[2];
        Assert.Equal(2, endless.Objective);
        endless.OnChallengeStart();
        endless.AddPoints(2);
        Assert.False(endless.IsValid());
        // Scoring 2 only equals the best of 2, so it is neither valid nor saved.
        Assert.Equal(2, PlayerPrefs.GetInt("ChallengeEndless"));
        endless.AddPoints(1);
        Assert.True(endless.IsValid());
        // The third point beats the best, which updates both the objective and the saved value to
        // 3.
        Assert.Equal(3, endless.Objective);
        Assert.Equal(3, PlayerPrefs.GetInt("ChallengeEndless"));
    }

    [Fact]
    public void CustomFilledButton_ClampsTheFillAndNarrowsTheShadowBelowHalf()
    {
        CustomFilledButton button = UI.homeScreens[0].skinHomeButton;
        RectTransform shadow = button.references.shadowSprite;
        button.SetFillAmount(0.25f);
        Assert.Equal(0.25f, button.references.buttonSprite.fillAmount);
        // At a fill of 0.25 the shadow's anchors close in to 0.067 and 0.933.
        Assert.Equal(0.067f, shadow.anchorMin.x, 3);
        Assert.Equal(0.933f, shadow.anchorMax.x, 3);
        button.SetFillAmount(-1f);
        // Fills are clamped to 0..1: -1 gives 0 with a shadow at 0.5, and 1.5 gives 1 with a
        // shadow spanning 0 to 1.
        Assert.Equal(0f, button.references.buttonSprite.fillAmount);
        Assert.Equal(0.5f, shadow.anchorMin.x, 3);
        button.SetFillAmount(1.5f);
        Assert.Equal(1f, button.references.buttonSprite.fillAmount);
        Assert.Equal(0f, shadow.anchorMin.x, 3);
        Assert.Equal(1f, shadow.anchorMax.x, 3);
    }

    [Fact]
    public void Timer_WaitsForTheFirstPointSpeedsUpAndTimesOutOnlyOnTheCrossing()
    {
        Run(StartGame, "wait 3");
        // The timer doesn't drain before the first point, even after three seconds.
        Assert.Equal(1f, UI.timerBar.anchorMax.x);
        Run("swish", "wait 1", "swish", "wait 1");
        // After two swishes and two seconds the bar is down to 0.88, still on the normal sprite.
        Assert.Equal(0.88f, UI.timerBar.anchorMax.x, 2);
        Assert.Equal(UI.timerSpriteNormal, UI.timerImage.sprite);
        Run("wait 4");
        Assert.Equal(UI.timerSpriteDanger, UI.timerImage.sprite);
        // The bar turns to the danger sprite and then empties, and reaching zero shows the time
        // out.
        Run("wait 5");
        Assert.Equal(0f, UI.timerBar.anchorMax.x);
        Assert.True(UI.timeOutContainer.activeSelf);
        UIManager.instance.ShowTimeOut(false);
        Run("wait 1");
        // Time out fires only on reaching zero, so once hidden it stays hidden while the bar sits
        // at 0.
        Assert.False(UI.timeOutContainer.activeSelf);
        Run("swish", "wait 0.1");
        // A swish refills the bar almost to full.
        Assert.True(UI.timerBar.anchorMax.x <= 1f && UI.timerBar.anchorMax.x > 0.95f);
    }

    [Fact]
    public void Interstitial_NeedsTheGameCountAndTheTimeAndNoAdsOff()
    {
        GameManager game = GameManager.instance;
        // Too little time has passed at launch for an interstitial.
        Assert.DoesNotContain("ShowInterstitial", Said(() => game.ShowInterstitial(0)));
        Run("wait 31");
        Assert.DoesNotContain("ShowInterstitial", Said(() => game.ShowInterstitial(1)));
        // After 31 seconds an argument of 1 is still refused but 0 shows one, and the next call
        // fails until time passes again.
        Assert.Contains("ShowInterstitial", Said(() => game.ShowInterstitial(0)));
        Assert.DoesNotContain("ShowInterstitial", Said(() => game.ShowInterstitial(0)));
        Run("wait 31");
        game.noAds = true;
        // With no ads on, nothing is shown even after the wait.
        Assert.DoesNotContain("ShowInterstitial", Said(() => game.ShowInterstitial(0)));
    }

    [Fact]
    public void Feature_TestingNeedsGroupAndVersionValidatedAlwaysDisabledNever()
    {
        NoVibrationFeature feature = Engine.FindAll<NoVibrationFeature>()[0];
        GameManager game = GameManager.instance;
        // Without the NoVibration group, testing changes nothing.
        feature.ApplyTesting();
        Assert.True(game.enableVibrations);
        PlayerPrefs.SetString("ABGroupe", "NoVibration");
        // The group alone doesn't apply the feature: a version list of "0.9" or an empty one
        // leaves vibrations on.
        feature.TestVersions = new[] { "0.9" };
        feature.ApplyTesting();
        Assert.True(game.enableVibrations);
        feature.TestVersions = new string[0];
        feature.ApplyTesting();
        Assert.True(game.enableVibrations);
        feature.state = AbstractFeature.State.Disabled;
        FeatureManager.instance.Start();
        Assert.True(game.enableVibrations);
        PlayerPrefs.DeleteKey("ABGroupe");
        feature.state = AbstractFeature.State.Validated;
        FeatureManager.instance.Start();
        // A disabled feature never applies, while a validated one applies without any group.
        Assert.False(game.enableVibrations);
    }

    [Fact]
    public void IAPManager_TitleLosesEachBracketedPartAndAMissingOneIsNamed()
    {
        // The store controller is read from a private static field of IAPManager.
        var store = (IStoreController)typeof(IAPManager).GetField("m_StoreController", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        ProductMetadata metadata = store.products.WithID(Scene.NoAdsProductId).metadata;
        metadata.localizedTitle = "No Ads (Basketball) for good (sale)";
        // Each bracketed part is removed along with its brackets, but the spaces around it stay.
        Assert.Equal("No Ads  for good ", IAPManager.instance.GetNameForIndex(0));
        metadata.localizedTitle = null;
        Assert.Equal("ProductNotFound", IAPManager.instance.GetNameForIndex(0));
    }
}
