using UnityEngine;
using DG.Tweening;

/// <summary>
/// A challenge mode like ColoredHoopsMode without the multiplier: every basket is 1 point and
/// nothing burns.
/// </summary>
public class NormalLikeWithoutMultGameMode : ColoredHoopsMode
{
  public override void OnScoring(Ball ball, Hoop hoop, bool swish)
  {
    if (isGameOver)
      return;
    ChangeDirection();
    DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() =>
    {
      CreateHoop();
    });
    RemoveHoop(hoop);
    if (swish)
      hoop.Swish();
    if (timer < Mathf.Epsilon)
      UIManager.instance.Vignette(false);
    UIManager.instance.ShowScorePlus(new Vector3(0f, 4.6f, 0f), 1);
    SetScore(score + 1);
    SetTimer(timerStart);
    timerSpeedMultiplier = Mathf.Clamp(timerSpeedMultiplier + .1f, 0f, 6.5f);
    UIManager.instance.ShowTimeOut(false);
    ChallengeManager.instance.CurrentChallenge.AddPoints(1);
  }
}
