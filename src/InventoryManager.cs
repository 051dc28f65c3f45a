/*
 * Holds the ball list and the current ball. Unlocks are saved as PlayerPrefsX bools under "skin_"
 * + id, and the choice as the "selectedSkin" string. Start loads the saved choice. Every change of
 * the current ball refreshes UIManager's home ball, so UIManager.instance must be set by then.
 */
using System;
using UnityEngine;

/// <summary>
/// The balls in shop order. The first one is always unlocked; the others once unlocked and saved.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    public static InventoryManager instance = null;

    [Serializable]
    public class EditorReferences
    {
        public BallParameters[] ballParameters = default;
    }

    [SerializeField] public EditorReferences references = new EditorReferences();

    private BallParameters currentBallParameters = null;
    public BallParameters CurrentBallParameters { get { return currentBallParameters; } }

    public int UnlockedSkinCount
    {
        get
        {
            int count = 0;
            // Counts list entries, so a duplicated id counts twice. Entry 0 always counts.
            foreach (BallParameters ball in references.ballParameters)
            {
                if (IsSkinUnlocked(ball.Id))
                    count++;
            }
            return count;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        LoadSelectedSkin();
    }

    public bool IsSkinUnlocked(string id)
    {
        // Entry 0 needs no saved flag. An empty list throws here.
        return id == references.ballParameters[0].Id || PlayerPrefsX.GetBool("skin_" + id, false);
    }

    public void UnlockSkin(string id)
    {
        // Unlocks are only ever added, never removed.
        PlayerPrefsX.SetBool("skin_" + id, true);
    }

    public void UnlockAllSkins()
    {
        foreach (BallParameters ball in references.ballParameters)
        {
            UnlockSkin(ball.Id);
        }
    }

    /// <summary>
    /// Saved, so the ball stays selected after a relaunch.
    /// </summary>
    public void SelectSkin(string id)
    {
        PlayerPrefs.SetString("selectedSkin", id);
        LoadSelectedSkin();
    }

    /// <summary>
    /// Not saved: LoadSelectedSkin brings the saved ball back.
    /// </summary>
    public void SelectTemporarySkin(string id)
    {
        // An unknown id sets the current ball to null.
        SetCurrentBall(GetBallParameters(id));
    }

    public void LoadSelectedSkin()
    {
        // On first launch there is no saved key, so the empty string matches no ball and the first
        // ball is used. An unknown saved id falls back the same way.
        BallParameters saved = GetBallParameters(PlayerPrefs.GetString("selectedSkin", string.Empty));
        SetCurrentBall(saved != null ? saved : references.ballParameters[0]);
    }

    public Sprite GetSpriteFromSkinId(string id)
    {
        BallParameters ball = GetBallParameters(id);
        return ball != null ? ball.homeSprite : null;
    }

    private BallParameters GetBallParameters(string id)
    {
        foreach (BallParameters ball in references.ballParameters)
        {
            // The first ball with the id wins.
            if (ball.Id == id)
                return ball;
        }
        return null;
    }

    private void SetCurrentBall(BallParameters ball)
    {
        currentBallParameters = ball;
        UIManager.instance.UpdateHomeBall();
    }
}
