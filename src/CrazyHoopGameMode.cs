/*
 * While a hoop is current it keeps wandering: it tweens to a random point on its side, and each
 * tween's completion starts the next one. This loop runs until the tween is killed. The hoop's
 * joint physics are turned off for this motion, and RemoveHoop stops the loop before the
 * slide-out.
 */
using UnityEngine;
using DG.Tweening;

public class CrazyHoopGameMode : NormalLikeWithoutMultGameMode
{
  public float minMoveTime = 0.3f;
  public float maxMoveTime = 1f;

  protected override void CreateHoop()
  {
    if (isGameOver)
      return;
    bool left = direction == DIRECTION_LEFT;
    Hoop h = left ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
    h.gameObject.SetActive(true);
    h.ResetHoop();
    h.DisableJointPhysics();
    h.transform.position = new Vector3(left ? -8.5f : 8.5f, Random.Range(0, 5f), 0);
    h.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
    currentHoop = h;
    MoveHoopToRandomPos();
    h.EnableColliders(true);
  }

  protected override void RemoveHoop(Hoop hoop)
  {
    // Stops the wandering loop so a new random move does not override the exit tween.
    currentHoop.transform.DOKill();
    bool left = hoop.transform.position.x < 0;
    hoop.DisableBorderCollider();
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

  private void MoveHoopToRandomPos()
  {
    if (currentHoop)
    {
      // Killing the previous tween before each new move keeps a single movement tween running on
      // the hoop.
      currentHoop.transform.DOKill();
      // The move time is random between minMoveTime and maxMoveTime.
      currentHoop.transform.DOMove(GetRandomPosition(), Random.Range(minMoveTime, maxMoveTime))
        .SetEase(Ease.OutCubic).OnComplete(MoveHoopToRandomPos);
    }
  }

  private Vector3 GetRandomPosition()
  {
    bool left = direction == DIRECTION_LEFT;
    if (left)
    {
      // The target has x between 1.5 and 3.5 on the current side (mirrored for left) and y between
      // -1 and 5.
      return new Vector3(Random.Range(-3.5f, -1.5f), Random.Range(-1, 5f), 0);
    }
    else
      return new Vector3(Random.Range(1.5f, 3.5f), Random.Range(-1, 5f), 0);
  }
}
