/// <summary>
/// 구글 플레이 게임 서비스 업적/리더보드 아이디
/// </summary>
public static class GooglePlayGameServicesIDs
{
    /// <summary>
    /// Each value repeats its own identifier text; the achievement constants come in pairs ending
    /// in ___1 and ___2, first without a suffix and then with suffixes _2 up to _9.
    /// </summary>
    public const string achievement___1 = "achievement___1";
    public const string achievement___2 = "achievement___2";
    public const string achievement___1_2 = "achievement___1_2";
    public const string achievement___2_2 = "achievement___2_2";
    public const string achievement___1_3 = "achievement___1_3";
    public const string achievement___2_3 = "achievement___2_3";
    public const string achievement___1_4 = "achievement___1_4";
    public const string achievement___2_4 = "achievement___2_4";
    public const string achievement___1_5 = "achievement___1_5";
    public const string achievement___2_5 = "achievement___2_5";
    public const string achievement___1_6 = "achievement___1_6";
    public const string achievement___2_6 = "achievement___2_6";
    public const string achievement___1_7 = "achievement___1_7";
    public const string achievement___2_7 = "achievement___2_7";
    public const string achievement___1_8 = "achievement___1_8";
    public const string achievement___2_8 = "achievement___2_8";
    public const string achievement___1_9 = "achievement___1_9";
    public const string achievement___2_9 = "achievement___2_9";
    /// <summary>
    /// The two leaderboard constants follow the same rule as the achievements: the string value is
    /// exactly the constant name.
    /// </summary>
    public const string leaderboard_leaderboard___daily___attendance = "leaderboard_leaderboard___daily___attendance";
    public const string leaderboard_leaderboard___accumulate___attendance = "leaderboard_leaderboard___accumulate___attendance";
}
