using UnityEngine;

/// <summary>
/// A scriptable object file containing a <see cref="Ball"/> prefab and other information about it.
/// </summary>
public class BallParameters : ScriptableObject
{
    /// <summary>
    /// PerfectStrings holds the labels offered for a perfect shot.
    /// </summary>
    public string       Id;
    public Sprite   homeSprite = null;
    public Ball     Prefab = null;

    public Color NormalSwishColor;
    public Color OnFireSwishColor;

    public bool     HideIfLocked = false;

    public string[]     PerfectStrings = new string[] { "Great", "Hot", "Burning!", "Perfect!!", "Marvelous!!", "Amazing!!", "Nice Shot!!", "Smooth!!" };
}
