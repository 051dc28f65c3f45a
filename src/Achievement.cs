using Lean.Localization;
using UnityEngine;

/// <summary>
/// Unlocks the ball skinId once the data saved under key reaches the objective.
/// </summary>
public class Achievement : ScriptableObject
{
    public string           skinId;
    public AchievementKeys  key;
    public int              objective;
    public string           description;

    /// <summary>
    /// With the EasierSkins feature the objective is halved, rounded up, e.g. 5 gives 3.
    /// </summary>
    public int Objective
    {
        get { return GameManager.instance.easierSkins ? Mathf.CeilToInt(objective / 2f) : objective; }
    }

    /// <summary>
    /// The translated description with {X} as the objective; null when the phrase is missing.
    /// </summary>
    public string GetDescription()
    {
        string text = LeanLocalization.GetTranslationText(description);
        return text != null ? text.Replace("{X}", Objective.ToString()) : null;
    }
}
