using System;
using UnityEngine;

/// <summary>
/// The basic script that tells the <see cref="Ball"/> what to do on one give event.
/// Has to be attached on the same object as the <see cref="Ball"/>.
/// </summary>
public class BallSkin : MonoBehaviour {
    [Serializable]
    public class EditorReferences
    {
        [Header("Sprite")]
        public SpriteRenderer   spriteRenderer = null;
        public Sprite           normalSprite = null;
        public Sprite           burnSprite = null;
        public bool             flipSpriteWithDirection = false;

        [Header("Particles")]
        public ParticleSystem   burnParticles = null;
        public ParticleSystem   softburnParticles = null;
        public ParticleSystem   touchParticle = null;
        public ParticleSystem   swishParticle = null;
    }

    [SerializeField] public EditorReferences references = new EditorReferences();

    public bool     FlipSpriteWithDirection { get { return references.flipSpriteWithDirection; } }


	public void InitSkin()
    {
        references.spriteRenderer.sprite = references.normalSprite;
    }

    /// <summary>
    /// Launches the soft burn.
    /// Normally used when the player gets a series of swushes without missing.
    /// </summary>
    public void SoftBurn()
    {
        // Play(false) and Stop(false) affect only this system, not children.
        references.softburnParticles.Play(false);
    }

    /// <summary>
    /// Stops the soft burn.
    /// Normally used when the player gets back to normal play.
    /// </summary>
    public void StopSoftBurn()
    {
        references.softburnParticles.Stop(false);
    }

    /// <summary>
    /// Starts the burn.
    /// This is a complete burn, meaning the ball will start a fireTrail and hoops can be destroyed.
    /// </summary>
    public virtual void StartBurn()
    {
        references.burnParticles.Play();
        // A full burn replaces the soft burn effect.
        references.softburnParticles.Stop(false);
        references.spriteRenderer.sprite = references.burnSprite;
        // Turns on the screen bloom and vignette; StopBurn turns them off.
        UIManager.instance.Bloom(true);
        UIManager.instance.Vignette(true);
    }

    /// <summary>
    /// Stops the burn
    /// </summary>
    public virtual void StopBurn()
    {
        references.burnParticles.Stop();
        references.spriteRenderer.sprite = references.normalSprite;
        UIManager.instance.Bloom(false);
        UIManager.instance.Vignette(false);
    }

    /// <summary>
    /// Shows a particle effect when the ball is clicked
    /// </summary>
    public void Touch()
    {
        if (references.touchParticle)
            references.touchParticle.Play();
    }

    /// <summary>
    /// Stops the particle effect when the ball is clicked
    /// </summary>
    public void StopTouch()
    {
        if (references.touchParticle)
            references.touchParticle.Stop();
    }

    /// <summary>
    /// Shows a particle effect when the ball scores a swish during a burn
    /// </summary>
    public virtual void OnSwish()
    {
        if (references.swishParticle)
            references.swishParticle.Play();
    }

    /// <summary>
    /// Flips the sprite according to the direction of the ball, if enabled
    /// </summary>
    public void UpdateDirection(int direction)
    {
        // Any direction of 0 or below counts as left and flips the sprite.
        if (FlipSpriteWithDirection)
        {
            if (direction > 0)
            {
                references.spriteRenderer.flipX = false;
            }
            else
            {
                references.spriteRenderer.flipX = true;
            }
        }
    }
    public virtual void OnTap()
    {
    }
}
