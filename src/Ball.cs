using DG.Tweening;
using System;
using UnityEngine;

/// <summary>
/// A class implemented by the player's ball.
/// </summary>
public class Ball : MonoBehaviour
{
    [Serializable]
    public class EditorReferences
    {
        public Rigidbody2D rigid2d = null;
        public Transform shadow = null;
        public bool     overrideGameForce = false;
        public Vector2 overrideFirstImpulse = Vector3.zero;
        public Vector2 overrideImpulse = Vector3.zero;
        public float    perfectShotDelay = 0.3f;
    }

    [SerializeField] public EditorReferences references = new EditorReferences();

    /// <summary>
    /// -1 or 1; multiplies the horizontal impulse and the torque sign.
    /// </summary>
    protected int                           direction = -1;

    /// <summary>
    /// hasEnteredHoop is only set when moving downward, so balls passing upward through the hoop
    /// never score.
    /// </summary>
    protected bool                          hasEnteredHoop = false;       // True if the ball has crossed the hoop (no matter if it hits the sides of the hoop or not)
    protected bool                          hasCollisionOccured = false;  // True if there was a collision between the ball and the sides of the hoop before entering it
    protected float                         firstCollisionTime = 0f;      // The delay between the firstHoopCollision and the ball crossing the hoop collider
    protected bool                          isBurning = false;
    public bool                             IsBurning { get { return isBurning; } }

    protected Hoop                          lastHoop = null;
    protected Tween                         touchTween = null;

    protected BallSkin                      skin = null;

    private void Awake()
    {
        skin = GetComponent<BallSkin>();
        skin.InitSkin();
    }

    private void Start()
    {
        references.rigid2d.bodyType = RigidbodyType2D.Kinematic;
        references.rigid2d.velocity = Vector2.zero;
    }

    /// <summary>
    /// Switches to dynamic on the first tap and clears velocity so every impulse gives the same
    /// arc.
    /// </summary>
    public virtual void FirstImpulse(Vector3 force)
    {
        if (references.rigid2d.bodyType == RigidbodyType2D.Kinematic)
            references.rigid2d.bodyType = RigidbodyType2D.Dynamic;
        Vector3 impulseForce = force;

        if (references.overrideGameForce)
        {
            impulseForce = references.overrideFirstImpulse;
        }
        // The override impulse is mirrored by direction too.
        impulseForce.x *= direction;

        // The random range is 0 to -50 times direction, so spin always opposes the direction of
        // travel.
        references.rigid2d.AddTorque(UnityEngine.Random.Range(0, -50 * direction));
        references.rigid2d.velocity = Vector2.zero;
        references.rigid2d.AddForce(impulseForce, ForceMode2D.Impulse);
    }

    public virtual void AddImpulse(Vector3 force)
    {
        if (references.rigid2d.bodyType == RigidbodyType2D.Kinematic)
            references.rigid2d.bodyType = RigidbodyType2D.Dynamic;
        Vector3 impulseForce = force;

        if (references.overrideGameForce)
        {
            impulseForce = references.overrideImpulse;
        }
        impulseForce.x *= direction;

        references.rigid2d.AddTorque(UnityEngine.Random.Range(0, -50 * direction));
        references.rigid2d.velocity = Vector2.zero;
        references.rigid2d.AddForce(impulseForce, ForceMode2D.Impulse);

        // The touch effect is skipped while burning; the previous tween is killed so rapid taps
        // keep it running for 0.2 s after the last one.
        if (!isBurning)
        {
            skin.Touch();
            if (touchTween != null)
                touchTween.Kill();
            touchTween = DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => { skin.StopTouch(); });
        }
    }

    private void Update()
    {
        Vector3 pos = transform.position;
        // The shadow stays on a fixed floor line at y -6.5.
        pos.y = -6.5f;
        references.shadow.position = pos;
        references.shadow.rotation = Quaternion.identity;
        // Shrinks with height: 1.5 at the floor down to 0.7 at 10 units above, and clamped beyond.
        Vector3 scale = Vector3.Lerp(new Vector3(1.5f, 1.5f, 1.5f), new Vector3(0.7f, 0.7f, 0.7f), Vector3.Distance(transform.position, references.shadow.position) / 10f);
        references.shadow.localScale = scale;
    }

    // Collision handlers

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("HoopEnter"))
        {
            if (references.rigid2d.velocity.y < 0)
                hasEnteredHoop = true;
        }
        if (other.CompareTag("HoopZone"))
        {
            // Entering the zone clears timing so a previous hoop's rim hit cannot affect this one.
            firstCollisionTime = 0f;
            hasCollisionOccured = false;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("HoopEnter"))
        {
            if (hasEnteredHoop)
            {
                if (references.rigid2d.velocity.y < 0)
                {
                    Hoop h = other.GetComponentInParent<Hoop>();
                    // Stops the same hoop scoring twice in a row.
                    if (h != lastHoop)
                    {
                        AchievementManager.instance.IncrementPersistentData(AchievementKeys.BasketScored, 1);

                        if (DebugManager.instance.NeverSwish)
                        {
                            GameManager.instance.OnBallEnterHoop(this, h, false);
                        }
                        else if (UnityEngine.Time.time - firstCollisionTime < references.perfectShotDelay || firstCollisionTime < Mathf.Epsilon || DebugManager.instance.PermaSwish)
                        {
                            // firstCollisionTime < Mathf.Epsilon is used to make sure the ball enters the hoop without touching the sides
                            // otherwise we would always get a swish if the ball hits both sides of the hoop upon entering
                            GameManager.instance.OnBallEnterHoop(this, h, true);
                            if (IsBurning)
                            {
                                skin.OnSwish();
                            }
                            AchievementManager.instance.IncrementPersistentData(AchievementKeys.PerfectScored, 1);
                        }
                        else
                        {
                            GameManager.instance.OnBallEnterHoop(this, h, false);
                        }

                        lastHoop = h;
                    }
                }
            }
            // Cleared on any exit so leaving upward does not keep a pending entry.
            hasEnteredHoop = false;
        }

        if (other.CompareTag("HoopZone"))
        {
            hasCollisionOccured = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        // Only the first panel hit inside a zone is timed.
        if (other.collider.CompareTag("HoopPanel") && !hasCollisionOccured)
        {
            hasCollisionOccured = true;
            firstCollisionTime = Time.time;
        }
    }

    // Methods called by external objects

    public void UpdateBallDirection(int d)
    {
        direction = d;
        skin.UpdateDirection(direction);
    }

    public void SoftBurn()
    {
        skin.SoftBurn();
    }

    public void StopSoftBurn()
    {
        skin.StopSoftBurn();
    }

    /// <summary>
    /// Start the burn on the ball
    /// From now until the burn stops, every collision with the <see cref="Hoop"/>'s net will result in
    /// the net burning, provided the collision is done by the ball.
    /// </summary>
    public void StartBurn()
    {
        if (isBurning)
            return;
        isBurning = true;

        skin.StartBurn();
    }

    /// <summary>
    /// Stop the ball burn.
    /// Conditions are the same as in <see cref="StartBurn()"/>
    /// </summary>
    public void StopBurn()
    {
        if (!isBurning)
            return;
        isBurning = false;

        skin.StopBurn();
    }

    public void PauseBurn()
    {
        if (!isBurning)
            return;

        // Only hides particles; isBurning stays true so unpause resumes.
        skin.references.burnParticles.Stop();
    }

    public void UnpauseBurn()
    {
        if (!isBurning)
            return;

        skin.references.burnParticles.Play();
    }

    /// <summary>
    /// Moving the ball would drag the cloth nets, so net collision is off for 0.1 s and any burn
    /// particles are paused.
    /// </summary>
    public void TeleportTo(Vector3 position)
    {
        AchievementManager.instance.SetTemporaryData(AchievementKeys.ScoreWithoutTeleport, 0);
        transform.position = position;
        bool wasBurning = IsBurning;
        if (wasBurning)
        {
            PauseBurn();
        }
        HoopsManager.instance.SetNetCollision(false);
        DOTween.Sequence().AppendInterval(0.1f).AppendCallback(() =>
        {
            HoopsManager.instance.SetNetCollision(true);
            if (wasBurning)
            {
                UnpauseBurn();
            }
        });
    }
}
