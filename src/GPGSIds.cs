/// <summary>
/// Ten string constants used as Google Play Games identifiers: five leaderboards (trophies
/// collected, stage mode total score, classic mode challenge level, 100-ball mode total score,
/// classic mode total score) and five achievements for 10, 100, 500, 1000 and 1500 trophies.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_collect_trophies = "LEADERBOARD_COLLECT_TROPHIES_ID";
    public const string achievement_1000_trophies = "ACHIEVEMENT_1000_TROPHIES_ID";
    public const string achievement_500_trophies = "ACHIEVEMENT_500_TROPHIES_ID";
    public const string achievement_1500_trophies = "ACHIEVEMENT_1500_TROPHIES_ID";
    public const string leaderboard_stage_mode_total_score = "LEADERBOARD_STAGE_MODE_TOTAL_SCORE_ID";
    public const string leaderboard_classic_mode_challenge_level = "LEADERBOARD_CLASSIC_MODE_CHALLENGE_LEVEL_ID";
    public const string achievement_10_trophies = "ACHIEVEMENT_10_TROPHIES_ID";
    public const string leaderboard_100ball_mode_total_score = "LEADERBOARD_100BALL_MODE_TOTAL_SCORE_ID";
    public const string achievement_100_trophies = "ACHIEVEMENT_100_TROPHIES_ID";
    public const string leaderboard_classic_mode_total_score = "LEADERBOARD_CLASSIC_MODE_TOTAL_SCORE_ID";

}
