using UnityEngine;
using DG.Tweening;

/// <summary>
/// The normal game: ColoredHoopsMode with no challenge, one continue offer per game and the best
/// score. GameManager keeps one instance and reuses it for every game.
/// </summary>
public class NormalGameMode : ColoredHoopsMode
{
  /// <summary>
  /// How much each basket speeds up the countdown.
  /// </summary>
  public static float timerSpeedIncrease = 0.1f;

  private bool continueUsed = false;
  private bool waitingForContinue = false;

  public override void InitMode()
  {
    HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
    if (currentBall != null)
    {
      Destroy(currentBall.gameObject);
      currentBall = null;
    }
    multiplier = 0;
    perfectChain = 0;
    timerSpeedMultiplier = 1f;
    continueUsed = false;
    waitingForContinue = false;
    UIManager.instance.SetChainPerfect(perfectChain);
    SetTimer(timerStart);
    SetScore(0);
    SetDirection(DIRECTION_RIGHT);
    isGameOver = false;
    hasGameStarted = false;
    currentBallParameters = InventoryManager.instance.CurrentBallParameters;
    AchievementManager.instance.SetTemporaryData(AchievementKeys.ScoreWithoutTeleport, 0);
  }

  /// <summary>
  /// With infinite swish the multiplier has no cap and a swish gives multiplier points; otherwise
  /// it stops at 3 and a swish gives 2^multiplier. A plain basket gives 1.
  /// </summary>
  public override void OnScoring(Ball ball, Hoop hoop, bool swish)
  {
    if (isGameOver)
      return;
    if (currentBall.IsBurning)
    {
      hoop.Burn();
    }
    ChangeDirection();
    DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
    {
      CreateHoop();
    });
    RemoveHoop(hoop);
    bool infiniteSwish = GameManager.instance.infiniteSwish;
    int maxMultiplier = infiniteSwish ? int.MaxValue : 3;
    if (swish)
    {
      hoop.Swish();
      int m = Mathf.Clamp(multiplier + 1, 0, maxMultiplier);
      if (m >= 3)
      {
        currentBall.StartBurn();
        UIManager.instance.FlashScreen(currentBallParameters.OnFireSwishColor);
        UIManager.instance.ShakeScreen();
      }
      else
      {
        if (m == 2)
          currentBall.SoftBurn();
        UIManager.instance.FlashScreen(currentBallParameters.NormalSwishColor);
      }
      perfectChain++;
    }
    else
    {
      perfectChain = 0;
      multiplier = 0;
      currentBall.StopBurn();
      currentBall.StopSoftBurn();
    }
    UIManager.instance.SetChainPerfect(perfectChain);
    if (AchievementManager.instance.GetData(AchievementKeys.ChainedPerfect) < perfectChain)
    {
      AchievementManager.instance.SetPersistentData(AchievementKeys.ChainedPerfect, perfectChain);
    }
    if (multiplier + 1 < 3 && timer < Mathf.Epsilon)
    {
      UIManager.instance.Vignette(false);
    }

    int points = 1;
    if (swish)
    {
      int previousMultiplier = multiplier;
      multiplier = Mathf.Clamp(multiplier + 1, 0, maxMultiplier);
      points = infiniteSwish ? multiplier : (int)Mathf.Pow(2f, multiplier);
      UIManager.instance.ShowPerfect(currentBall.transform.position, multiplier,
                                        previousMultiplier == 2 && multiplier == 3);
      DOTween.Sequence().AppendInterval(0.3f)
            .AppendCallback(() =>
            {
              UIManager.instance.ShowScorePlus(new Vector3(0f, 4.6f, 0f), points);
            });
    }
    else
    {
      UIManager.instance.ShowScorePlus(new Vector3(0f, 4.6f, 0f), points);
    }
    SetScore(score + points);
    SetTimer(timerStart);
    timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + timerSpeedIncrease, 0f, 6.5f);
    UIManager.instance.ShowTimeOut(false);
    AchievementManager.instance.SetTemporaryData(AchievementKeys.ScoreWithoutTeleport,
                                        AchievementManager.instance.GetData(AchievementKeys.ScoreWithoutTeleport) + points);
  }

  /// <summary>
  /// Once the timer is out, the first landing offers the continue, unless rewarded videos are
  /// off; the next one ends the game.
  /// </summary>
  public override void OnTouchGround(Ball b)
  {
    if (timer > 0 || isGameOver || waitingForContinue)
      return;
    if (!continueUsed && !GameManager.instance.noRewarded)
    {
      continueUsed = true;
      waitingForContinue = true;
      UIManager.instance.ShowRewardedVideoPrompt();
    }
    else
    {
      GameManager.instance.GameOver();
    }
  }

  /// <summary>
  /// The ball is thrown again from the start position, as at the start of a game, with a full timer.
  /// </summary>
  public override void OnAcceptRewardedVideo()
  {
    waitingForContinue = false;
    currentBall.TeleportTo(references.ballStartPosition.position);
    currentBall.FirstImpulse(references.firstImpulseForce);
    SetTimer(timerStart);
    UIManager.instance.ShowTimeOut(false);
    UIManager.instance.Vignette(false);
  }

  public override void OnDeclineRewardedVideo()
  {
    waitingForContinue = false;
    GameManager.instance.GameOver();
  }

  protected override void EndGame()
  {
    if (score > PlayerPrefs.GetInt("best", 0))
    {
      PlayerPrefs.SetInt("best", score);
      UIManager.instance.SetBestScore(score);
    }
    UIManager.instance.GameOver();
    GameManager.instance.EndDefaultGame();
  }

  /// <summary>
  /// The mode object stays, switched off, for the next game.
  /// </summary>
  public override void DestroyMode()
  {
    if (currentBall)
    {
      HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
      Destroy(currentBall.gameObject);
    }
    gameObject.SetActive(false);
  }
}
