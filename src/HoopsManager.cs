/*
 * Holds two fixed pools of hoops built from one prefab, mirrored left hoops at x -10 and right
 * hoops at x 10, all starting with colliders off and IsHoopActive false. GetNextLeft and
 * GetNextRight hand hoops out round-robin and flag them active; ResetPool clears every flag.
 * SetNetCollision adds or removes the shared cloth sphere collider on the hoops. Pools are built
 * in Start, so the other methods need Start to have run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HoopsManager : MonoBehaviour
{
    public static HoopsManager instance = null;

    [Serializable]
    public class EditorReferences
    {
        public Hoop                 hoopPrefab = default;
        public int                  poolSize = default;
        public SphereCollider       clothColliderPrefab = default;
        public SphereCollider       clothCollider = default;
    }

    [SerializeField] public EditorReferences references = new EditorReferences();

    public SphereCollider           HoopNetCollider
    {
        // Created from the prefab on first read and stored back in references; SetNetCollision
        // reads the field directly, so the collider must exist by then.
        get
        {
            if (references.clothCollider == null)
                references.clothCollider = Instantiate<SphereCollider>(references.clothColliderPrefab);

            return references.clothCollider;
        }
    }

    private List<Hoop>              leftPool = default;
    private List<Hoop>              rightPool = default;

    private int                     m_LeftIndex = -1;
    private int                     m_RightIndex = -1;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        leftPool = new List<Hoop>();
        rightPool = new List<Hoop>();

        for (int i = 0; i < references.poolSize; i++)
        {
            Hoop hoop = Instantiate<Hoop>(references.hoopPrefab, new Vector3(-10f, 0f, 0f), Quaternion.identity, transform);
            hoop.IsHoopActive = false;
            // A -1 x scale mirrors left hoops to face the other way.
            hoop.transform.localScale = new Vector3(-1f, 1f, 1f);
            hoop.EnableColliders(false);
            leftPool.Add(hoop);
        }
        for (int i = 0; i < references.poolSize; i++)
        {
            Hoop hoop = Instantiate<Hoop>(references.hoopPrefab, new Vector3(10f, 0f, 0f), Quaternion.identity, transform);
            hoop.IsHoopActive = false;
            hoop.EnableColliders(false);
            rightPool.Add(hoop);
        }
    }

    /// <summary>
    /// Every slot is tried once, starting after the last one handed out. Returns null when no
    /// inactive hoop is found.
    /// </summary>
    public Hoop GetNextLeft()
    {
        for (int j = 0; j < leftPool.Count; j++)
        {
            // Example: with 3 hoops the index goes -1 to 0 on the first call; after slot 2 the
            // next search starts at 0. Skipped active slots still advance it, so a later search
            // begins after the hoop just returned.
            m_LeftIndex = (m_LeftIndex + 1) % leftPool.Count;
            if (!leftPool[m_LeftIndex].IsHoopActive)
            {
                leftPool[m_LeftIndex].IsHoopActive = true;
                return leftPool[m_LeftIndex];
            }
        }
        return null;
    }

    public Hoop GetNextRight()
    {
        for (int j = 0; j < rightPool.Count; j++)
        {
            m_RightIndex = (m_RightIndex + 1) % rightPool.Count;
            if (!rightPool[m_RightIndex].IsHoopActive)
            {
                rightPool[m_RightIndex].IsHoopActive = true;
                return rightPool[m_RightIndex];
            }
        }
        return null;
    }

    /// <summary>
    /// Only the flags are cleared; hoops keep their objects, colors and colliders as they are.
    /// </summary>
    public void ResetPool()
    {
        foreach (var hoop in leftPool)
        {
            hoop.IsHoopActive = false;
        }
        foreach (var hoop in rightPool)
        {
            hoop.IsHoopActive = false;
        }
    }

    /// <summary>
    /// Enabling gives the collider only to active hoops, while disabling strips it from every hoop;
    /// Ball.TeleportTo turns this off for 0.1 seconds.
    /// </summary>
    public void SetNetCollision(bool state)
    {
        foreach (var hoop in leftPool)
        {
            if (state)
            {
                if (hoop.IsHoopActive)
                    hoop.SetHoopCollider(references.clothCollider);
            }
            else
            {
                hoop.RemoveHoopCollider();
            }
        }

        foreach (var hoop in rightPool)
        {
            if (state)
            {
                if (hoop.IsHoopActive)
                    hoop.SetHoopCollider(references.clothCollider);
            }
            else
            {
                hoop.RemoveHoopCollider();
            }
        }

        references.clothCollider.gameObject.SetActive(state);
    }
}
