/// <summary>
/// What an achievement counts; each is saved under its name.
/// </summary>
public enum AchievementKeys
{
    Bounce,
    BasketScored,
    PerfectScored,
    ChainedPerfect,
    ScoreWithoutTeleport
}
