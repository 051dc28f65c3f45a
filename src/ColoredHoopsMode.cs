/*
 * Runs a one-ball challenge: taps bounce the ball, and each basket flips the side, removes the
 * scored hoop and spawns the next one on the other side after a short delay. A basket scores 2 to
 * the power of the swish multiplier, which is capped at 3, and a countdown refills on every basket
 * while draining slightly faster each time. InitMode must run before GameStart, which creates the
 * ball and the first hoop; GameOver, GameExit and DestroyMode tear the game down. HoopsManager
 * supplies the hoops and one shared net collider that rides on the ball. Subclasses override
 * CreateHoop and RemoveHoop to change how hoops move.
 */
using UnityEngine;
using DG.Tweening;

public class ColoredHoop : Hoop
{
  public ColoredHoopColor colorId;
}

public class ColoredHoopsMode : GameMode
{
  /// <summary>
  /// Left is -1 and right is 1, compared with ==; the same int is passed to the ball through
  /// UpdateBallDirection.
  /// </summary>
  public static int DIRECTION_LEFT = -1;
  public static int DIRECTION_RIGHT = 1;

  [System.Serializable]
  public class EditorReferences
  {
    [Header("Game")]
    public Transform ballStartPosition;
    public Vector2 firstImpulseForce;
    public Vector2 impulseForce;
    public Walls walls;
  }
  /// <summary>
  /// The side the next hoop appears on; it changes only through SetDirection, so the walls and the
  /// ball stay in step with it.
  /// </summary>
  protected int direction = DIRECTION_LEFT;
  [SerializeField]
  public EditorReferences references = new EditorReferences();

  protected Ball currentBall;
  protected Hoop currentHoop;
  protected int score = 0;
  /// <summary>
  /// The swish streak level, kept between 0 and 3; points per basket are 2^multiplier, so 1, 2, 4
  /// or 8.
  /// </summary>
  protected int multiplier = 0;
  /// <summary>
  /// Counts consecutive swishes with no cap; it is shown in the UI and stored in the
  /// chained-perfect achievement when it beats the saved value.
  /// </summary>
  protected int perfectChain = 0;

  protected float timerStart = 10f;
  /// <summary>
  /// Timer seconds drained per real second; it rises by 0.1 per basket, up to 6.5.
  /// </summary>
  protected float timerSpeedMultiplier = 1F;
  protected float timer = 10;
  protected bool hasGameStarted = false;
  protected bool isGameOver = false;

  protected BallParameters currentBallParameters;

  public override void InitMode()
  {
    // Detaching the shared net collider before destroying the old ball keeps it from being
    // destroyed along with the ball's children.
    HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
    if (currentBall != null)
    {
      Destroy(currentBall.gameObject);
      currentBall = null;
    }
    perfectChain = 0;
    UIManager.instance.SetChainPerfect(perfectChain);
    // A negative challenge time means no limit: the drain stops, the timer bar is hidden and the
    // start value becomes int.MaxValue.
    if (ChallengeManager.instance.CurrentChallenge.Time < 0f)
    {
      timerSpeedMultiplier = 0f;
      UIManager.instance.references.timerBarContainer.gameObject.SetActive(false);
      timerStart = int.MaxValue;
    }
    else
    {
      timerStart = ChallengeManager.instance.CurrentChallenge.Time;
    }
    SetTimer(timerStart);
    SetScore(0);
    // currentBall is null at this point, so only the walls change; GameStart sets the direction
    // again once the ball exists.
    SetDirection(DIRECTION_RIGHT);
    isGameOver = false;
    hasGameStarted = false;
    if (ChallengeManager.instance.CurrentChallenge.challengeSpecialBall)
    {
      currentBallParameters = ChallengeManager.instance.CurrentChallenge.challengeSpecialBall;
    }
    else
    {
      currentBallParameters = InventoryManager.instance.CurrentBallParameters;
    }
  }
  public override void GameStart()
  {
    if (hasGameStarted)
      return;
    hasGameStarted = true;
    UIManager.instance.GameStart();
    currentBall = Instantiate<Ball>(currentBallParameters.Prefab, references.ballStartPosition.position,
                                        references.ballStartPosition.rotation);
    SetDirection(DIRECTION_RIGHT);
    // Parenting the net collider to the ball at local zero makes it follow the ball.
    HoopsManager.instance.HoopNetCollider.transform.SetParent(currentBall.transform);
    HoopsManager.instance.HoopNetCollider.transform.localPosition = Vector3.zero;
    // The first impulse and the first hoop wait 0.2 s; with the direction set to right, the first
    // hoop enters from the right.
    DOTween.Sequence().AppendInterval(0.2f)
          .AppendCallback(() =>
          {
            currentBall.FirstImpulse(references.firstImpulseForce);
            CreateHoop();
          });

  }

  public override void GameExit()
  {
    if (isGameOver)
      return;
    hasGameStarted = false;
    isGameOver = true;
    UIManager.instance.InitBurn();
    HoopsManager.instance.ResetPool();
    if (currentHoop != null)
    {
      // Kills any running slide-in tween on the hoop so it does not compete with the slide-out
      // that RemoveHoop starts.
      currentHoop.transform.DOKill();
      RemoveHoop(currentHoop);
    }
    if (currentBall != null)
    {
      currentBall.StopBurn();
      currentBall.StopSoftBurn();
    }
    DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() =>
    {
      UIManager.instance.GameQuit();
    });
  }

  public override void GameOver()
  {
    if (isGameOver)
      return;
    isGameOver = true;
    hasGameStarted = false;
    HoopsManager.instance.ResetPool();
    // Uses currentHoop and currentBall directly, so it expects GameStart to have created both.
    RemoveHoop(currentHoop);
    UIManager.instance.ShowTimeOut(false);
    currentBall.StopBurn();
    currentBall.StopSoftBurn();
    UIManager.instance.Vignette(true);
    UIManager.instance.SetChainPerfect(0);
    EndGame();
  }

  protected virtual void EndGame()
  {
    UIManager.instance.ChallengeEnd(ChallengeManager.instance.CurrentChallenge.IsValid());
  }

  public override void DestroyMode()
  {
    // Shows the timer bar again after InitMode hid it for an untimed challenge.
    if (ChallengeManager.instance.CurrentChallenge.Time < 0f)
    {
      UIManager.instance.references.timerBarContainer.gameObject.SetActive(true);
    }
    if (currentBall)
    {
      HoopsManager.instance.HoopNetCollider.transform.SetParent(null);
      Destroy(currentBall.gameObject);
    }
    // The mode destroys its own GameObject, so this instance can't run another game.
    Destroy(gameObject);
  }

  public override void OnScoring(Ball ball, Hoop hoop, bool swish)
  {
    if (isGameOver)
      return;
    // A burning ball sets the scored hoop on fire before it slides away.
    if (currentBall.IsBurning)
    {
      hoop.Burn();
    }

    // Direction flips before the delayed CreateHoop fires, so the next hoop comes from the other
    // side; RemoveHoop picks its exit side from the hoop's own x.
    ChangeDirection();
    DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
    {
      CreateHoop();
    });
    RemoveHoop(hoop);
    if (swish)
    {
      hoop.Swish();
      // m is the level this swish will reach, computed before the field changes. The second
      // straight swish (m = 2) starts a soft burn; the third and later (m = 3) start a full burn
      // with the on-fire flash and a screen shake.
      float m = Mathf.Clamp(multiplier + 1, 0, 3);
      if (m == 3)
        currentBall.StartBurn();
      if (m == 2)
        currentBall.SoftBurn();
      if (m == 3)
      {
        UIManager.instance.FlashScreen(currentBallParameters.OnFireSwishColor);
        UIManager.instance.ShakeScreen();
      }
      else
      {
        UIManager.instance.FlashScreen(currentBallParameters.NormalSwishColor);
      }
      perfectChain++;
    }
    else
    {
      // A basket without a swish resets the streak and stops both burn effects.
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
    // If the timer had run out, this clears the vignette, unless this swish brings the multiplier
    // to its cap of 3 or keeps it there.
    if (Mathf.Clamp(multiplier + 1, 0, 3) < 3 && timer < Mathf.Epsilon)
    {
      UIManager.instance.Vignette(false);
    }

    if (swish)
    {
      int previousMultiplier = multiplier;
      multiplier = Mathf.Clamp(multiplier + 1, 0, 3);
      UIManager.instance.ShowPerfect(currentBall.transform.position, multiplier,
                                        previousMultiplier == 2 && multiplier == 3);
      DOTween.Sequence().AppendInterval(0.3f)
            .AppendCallback(() =>
            {
              UIManager.instance.ShowScorePlus(new Vector3(0f, 4.6f, 0f), (int)Mathf.Pow(2f, multiplier));
            });
    }
    else
    {
      UIManager.instance.ShowScorePlus(new Vector3(0f, 4.6f, 0f), (int)Mathf.Pow(2f, multiplier));
    }
    // Example: the third straight swish raises the multiplier to 3 and adds 8; a plain basket
    // right after resets it to 0 and adds 1.
    SetScore(score + (int)Mathf.Pow(2f, multiplier));
    // Each basket refills the timer to its start value.
    SetTimer(timerStart);
    // Example: from the initial 1, ten baskets make the timer drain at 2.0, twice the real-time
    // rate.
    timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + .1f, 0f, 6.5f);
    UIManager.instance.ShowTimeOut(false);
    ChallengeManager.instance.CurrentChallenge.AddPoints((int)Mathf.Pow(2f, multiplier));
  }

  public override void OnTouchGround(Ball b)
  {
    // Touching the ground ends the challenge only once the timer is at zero; with time left, play
    // goes on.
    if(timer <= 0)
    ChallengeManager.instance.ChallengeOver();
  }

  void Update()
  {
    UpdateTimer();
    // A tap pushes the ball only while time remains, the game has started, a ball exists and the
    // pointer is not over UI; each push counts toward the bounce achievement.
    if (timer > 0 && Input.GetMouseButtonDown(0) &&
                                !GameManager.instance.IsPointerOverUIObject(Input.mousePosition)
                                && currentBall && hasGameStarted)
    {
      currentBall.AddImpulse(references.impulseForce);
      AchievementManager.instance.IncrementPersistentData(AchievementKeys.Bounce, 1);
    }
  }

  protected void UpdateTimer()
  {
    // The clock stays still until the first point is scored.
    if (hasGameStarted && score > 0)
    {
      SetTimer(timer - Time.deltaTime * timerSpeedMultiplier);
    }
  }

  public void SetScore(int s)
  {
    score = s;
    UIManager.instance.SetScore(s);
  }

  protected void SetTimer(float t)
  {
    // The timeout UI and vignette trigger once, on the step where the timer crosses from positive
    // to zero or below.
    if (t <= 0f && timer > 0)
    {
      UIManager.instance.ShowTimeOut(true);
      UIManager.instance.Vignette(true);
    }
    // Example: with timerStart 10, timer 0.02 and deltaTime 0.016 at speed 2, the new value is
    // -0.012, which is clamped to 0.
    timer = Mathf.Clamp(t, 0f, timerStart);
    UIManager.instance.SetTimer(timer, timerStart);
  }

  protected virtual void CreateHoop()
  {
    if (isGameOver)
      return;
    bool left = direction == DIRECTION_LEFT;
    Hoop h = left ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
    h.gameObject.SetActive(true);
    h.ResetHoop();
    // A new hoop starts off screen at x ±8.5, at a height from 0 to 5, and slides in to ±4.5 over
    // 0.5 s.
    h.transform.position = new Vector3(left ? -8.5f : 8.5f, Random.Range(0, 5f), 0);
    h.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
    h.transform.DOMoveX(left ? -4.5f : 4.5f, 0.5f).SetEase(Ease.OutCubic);
    currentHoop = h;
    h.EnableColliders(true);
  }

  protected virtual void RemoveHoop(Hoop hoop)
  {
    bool left = hoop.transform.position.x < 0;
    hoop.DisableBorderCollider();
    // Timeline: the border collider goes off at once and the net collider is released at 0.7 s.
    // The hoop slides out to ±11 between 0.5 s and 1.0 s, its colliders switch off then, and it is
    // marked inactive and deactivated 2 s later.
    DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
    {
      hoop.RemoveHoopCollider();
    });
    hoop.transform.DOMoveX(left ? -11 : 11, 0.5f)
      .SetDelay(0.5f)
      .OnComplete(() =>
      {
        hoop.EnableColliders(false);
        hoop.RemoveHoopCollider();
        hoop.StopBurn();
        DOTween.Sequence().AppendInterval(2f).AppendCallback(() =>
        {
          hoop.IsHoopActive = false;
          hoop.gameObject.SetActive(false);
        });

      });
  }

  public void ChangeDirection()
  {
    if (direction == DIRECTION_LEFT)
      SetDirection(DIRECTION_RIGHT);
    else
      SetDirection(DIRECTION_LEFT);
  }
  public virtual void SetDirection(int d)
  {
    direction = d;
    // Left passes (true, false) to EnableWalls; right passes (false, true).
    if (direction == DIRECTION_LEFT)
      references.walls.EnableWalls(true, false);
    else
      references.walls.EnableWalls(false, true);
    if (currentBall)
    {
      currentBall.UpdateBallDirection(direction);
    }
  }
}
