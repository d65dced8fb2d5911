/*
 * Shared enumerations for the BBreaker game: cell categories, the Message values that cover game
 * start, options, pause and resume, play phases, aiming and launching, ball recovery and in-app
 * purchase events, a stepped PlayRating, and the value kinds reported through IProvider.
 */
namespace BBreaker
{
    public enum CellCategory
    {
        Normal = 0,
        Moving = 1,
        Functional = 2,
        Supporter = 3,
        Gimmick = 4,
    }

    public enum Message
    {
        GameStart = 0,
        OptionChanged = 1,
        UpdateDailyCheck = 2,
        UpdateAssets = 3,
        UpdateAchievements = 4,
        UpdateNoAds = 5,
        Pause = 6,
        Resume = 7,
        PrepareToPlay = 8,
        StartPlay = 9,
        StartPhase = 10,
        LaunchCompleted = 11,
        ScrollDown = 12,
        EndPhase = 13,
        ResultSuccess = 14,
        ResultFailed = 15,
        ReplayLevel = 16,
        NextLevel = 17,
        StartAiming = 18,
        UpdateLauncher = 19,
        LaunchTheBall = 20,
        SpeedUp = 21,
        BallRecoveryCompleted = 22,
        InitializedIAP = 23,
        InAppPurchased = 24,
    }

    public enum PlayRating
    {
        None = -1,
        Step1 = 0,
        Step2 = 1,
        Step3 = 2,
        /// <summary>
        /// _Max equals the count of real steps, 3, while None sits below them at -1.
        /// </summary>
        _Max = 3,
    }

    public enum ProviderType
    {
        Score = 0,
        Life = 1,
        Money = 2,
    }
}
