using UnityEngine;

/// <summary>
/// A scriptable object file containing a <see cref="Ball"/> prefab and other information about it.
/// </summary>
public class ChallengeBallParameter : BallParameters
{
    public float    forceMultiplier;
    public float    gravityMultiplier;
}
