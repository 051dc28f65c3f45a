/*
 * Hoops enter tilted by a random angle of up to 30 degrees either way, at a random height between
 * -1 and 4. They land at a random distance from the centre, and the range of possible distances
 * widens as more hoops are spawned. Removal slides the hoop out and disables it in stages, then
 * resets its tilt when the slide-out ends.
 */
using UnityEngine;
using DG.Tweening;

public class ChaosHoopsGameMode : NormalLikeWithoutMultGameMode
{
  private int hoopCount = 0;

  protected override void CreateHoop()
  {
    if (isGameOver)
      return;
    bool left = direction == DIRECTION_LEFT;
    Hoop h = left ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
    h.gameObject.SetActive(true);
    h.transform.position = new Vector3(left ? -8.5f : 8.5f, Random.Range(-1f, 4f), 0);
    // Both arguments are ints, so Random.Range uses its integer overload and the angle is a whole
    // number from -30 to 29.
    float centerRotation = Random.Range(-30, 30);
    h.transform.rotation = Quaternion.Euler(new Vector3(0, 0, centerRotation));
    h.ResetHoop();
    h.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
    // Example: the first hoop (count 0) lands with |x| between 3.5 and 4.5, and after 4 hoops the
    // border is 1.5. From the eighth hoop on (count 7) it can land anywhere from 0 to 4.5.
    // hoopCount is not reset here, so the spread only widens.
    float border = Mathf.Clamp(3.5f - hoopCount * 0.5f, 0, 3.5f);
    h.transform.DOMoveX(left ? Random.Range(-4.5f, -border) : Random.Range(border, 4.5f), 0.5f).SetEase(Ease.OutCubic);
    currentHoop = h;
    h.EnableColliders(true);
    hoopCount++;
  }

  protected override void RemoveHoop(Hoop hoop)
  {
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
        // The hoop goes back to level rotation once it has left the screen.
        hoop.transform.rotation = Quaternion.identity;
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
}
