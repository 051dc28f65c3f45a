using UnityEngine;

/// <summary>
/// Tells the running mode when the ball lands.
/// </summary>
public class Ground : MonoBehaviour
{
    private void OnCollisionEnter2D(Collision2D other)
    {
        Ball ball = other.gameObject.GetComponent<Ball>();
        if (ball && GameManager.instance.CurrentGameMode)
        {
            GameManager.instance.CurrentGameMode.OnTouchGround(ball);
        }
    }
}
