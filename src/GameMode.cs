using UnityEngine;

/// <summary>
/// A way to play: GameManager runs one at a time, and the ball, the hoops and the ground report to
/// it.
/// </summary>
public abstract class GameMode : MonoBehaviour
{
  public abstract void InitMode();
  public abstract void GameStart();
  public abstract void GameExit();
  public abstract void GameOver();
  public abstract void DestroyMode();
  public abstract void OnScoring(Ball ball, Hoop hoop, bool swish);
  public abstract void OnTouchGround(Ball b);

  public virtual void OnAcceptRewardedVideo()
  {
  }

  public virtual void OnDeclineRewardedVideo()
  {
  }
}
