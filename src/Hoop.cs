/*
 * Controls one hoop's look and physics: it swaps its sprites to a ColorParameters set, sizes its
 * side panel at random, switches its 2D colliders, the cloth net's sphere collider, its joint and
 * its border collider, and plays burn and swish effects. ResetHoop undoes what Burn, Swish,
 * DisableBorderCollider and DisableJointPhysics change, returning the hoop to its normal colors,
 * net material and physics. IsHoopActive is only a flag that callers read and write; nothing here
 * changes it.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class Hoop : MonoBehaviour
{
    [SerializeField] public EditorReferences references = new EditorReferences();

    [Serializable]
    public class EditorReferences
    {
        [Header("Skin")]
        public SpriteRenderer           hoopBackRenderer = default;
        public SpriteRenderer           hoopFrontRenderer = default;
        public SpriteRenderer           supportRenderer = default;

        [Header("Misc")]
        public Transform                panelSide = default;
        public Transform                panelUp = default;
        public Cloth                    hoopNet = default;
        public Transform                hoop = default;
        public SpriteRenderer[]         spriteRenderers = default;
        public Material                 normalMaterial = default;
        public Material                 burnMaterial = default;
        public SkinnedMeshRenderer      netRenderer = default;
        public ParticleSystem           burnParticles = default;
        public ParticleSystem           swishParticles = default;
        public Transform                waveContainer = default;
        public SpriteRenderer           waveSprite = default;
        public GameObject               hoopBorderCollider = default;
        public HingeJoint2D             hoopJoint = default;
        public Rigidbody2D              hoopRigid2d = default;
    }

    public ColorParameters              currentParameters = default;

    private Collider2D[]                colliders = null;
    private bool                        isHoopActive = false;
    public bool                         IsHoopActive { get { return isHoopActive; } set { isHoopActive = value; } }

    /// <summary>
    /// GetComponentsInChildren skips inactive objects by default, so only colliders active at Awake
    /// are cached and EnableColliders reaches only those.
    /// </summary>
    private void Awake()
    {
        colliders = GetComponentsInChildren<Collider2D>();
    }

    /// <summary>
    /// The hoop hides itself on its first frame, so a new instance stays inactive until a caller
    /// shows it.
    /// </summary>
    private void Start()
    {
        gameObject.SetActive(false);
    }

    public void SetColor(ColorParameters parameters)
    {
        currentParameters = parameters;
        references.hoopBackRenderer.sprite = currentParameters.hoopBack;
        references.hoopFrontRenderer.sprite = currentParameters.hoopFront;
        references.supportRenderer.sprite = currentParameters.support;
    }

    /// <summary>
    /// Replaces the cloth's whole sphere collider list with this one pair; nothing happens when no
    /// cloth net is assigned.
    /// </summary>
    public void SetHoopCollider(SphereCollider sphereCollider)
    {
        if (references.hoopNet)
            references.hoopNet.sphereColliders = new ClothSphereColliderPair[] { new ClothSphereColliderPair(sphereCollider) };
    }

    public void RemoveHoopCollider()
    {
        if (references.hoopNet)
            references.hoopNet.sphereColliders = new ClothSphereColliderPair[] { };
    }

    public void DisableBorderCollider()
    {
        references.hoopBorderCollider.gameObject.SetActive(false);
    }

    public void DisableJointPhysics()
    {
        references.hoopJoint.enabled = false;
        references.hoopRigid2d.bodyType = RigidbodyType2D.Kinematic;
    }

    /// <summary>
    /// Example: a roll of 2 with panelUp's y scale at 0.5 puts panelUp at local y 1.5, x 0, z
    /// unchanged.
    /// </summary>
    public void SetPanelSize(float minSize, float maxSize)
    {
        float newYScale = UnityEngine.Random.Range(minSize, maxSize);
        Vector3 size = references.panelSide.localScale;
        size.y = newYScale;
        references.panelSide.localScale = size;
        references.panelUp.localPosition = new Vector3(0f, newYScale - references.panelUp.localScale.y, references.panelUp.localPosition.z);
    }

    public void ResetHoop()
    {
        // Mathf.Sign keeps the child's mirror side: an x scale of -1.3 becomes -1, and 0 becomes
        // 1.
        references.hoop.localScale = new Vector3(1 * Mathf.Sign(references.hoop.localScale.x), 1f, 1f);
        references.hoop.localRotation = Quaternion.Euler(Vector3.zero);
        references.hoop.localPosition = new Vector3(-0.1f, 0f, 0f);

        foreach (SpriteRenderer renderer in references.spriteRenderers)
        {
            // Running color tweens are stopped without completing, so they cannot overwrite the
            // white set next.
            renderer.DOKill(false);
            renderer.color = Color.white;
        }
        references.panelSide.GetComponent<SpriteRenderer>().color = new Color(0.75f, 0.75f, 0.75f, 1f);
        references.burnParticles.Stop();
        references.waveContainer.gameObject.SetActive(false);
        if (references.netRenderer)
        {
            references.netRenderer.material = references.normalMaterial;
        }
        // Border collider, joint and dynamic body come back after DisableBorderCollider or
        // DisableJointPhysics.
        references.hoopBorderCollider.gameObject.SetActive(true);
        references.hoopJoint.enabled = true;
        references.hoopRigid2d.bodyType = RigidbodyType2D.Dynamic;
    }

    public void EnableColliders(bool state)
    {
        foreach (Collider2D col in colliders)
        {
            col.enabled = state;
        }
    }

    public void DisableSkinnedMeshRenderer()
    {
        if (references.hoopNet)
        {
            references.netRenderer.enabled = false;
            // Clearing pending transform motion keeps the cloth simulation from reacting to the
            // hoop's last move.
            references.hoopNet.ClearTransformMotion();
        }
    }

    public void SoftBurn()
    {
        // Play(false) starts only this particle system, not its children, unlike Burn's Play.
        references.burnParticles.Play(false);
    }

    public void Burn()
    {
        foreach (SpriteRenderer renderer in references.spriteRenderers)
        {
            renderer.DOKill(false);
            renderer.color = Color.black;
        }
        references.burnParticles.Play();
        if (references.netRenderer)
        {
            references.netRenderer.material = references.burnMaterial;
        }
    }

    public void StopBurn()
    {
        references.burnParticles.Stop();
    }

    public void Swish()
    {
        references.swishParticles.Play();
        // Alpha and scale are reset each call, so a repeated swish restarts the wave from 0.5
        // alpha and scale 1, fading out while growing to 4 over 0.5 seconds.
        references.waveSprite.color = new Color(1f, 1f, 1f, 0.5f);
        references.waveSprite.DOFade(0f, 0.5f);
        references.waveContainer.gameObject.SetActive(true);
        references.waveContainer.localScale = Vector3.one;
        references.waveContainer.DOScale(4f, 0.5f).SetEase(Ease.OutCubic);
    }
}
