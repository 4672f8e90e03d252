/// <summary>
/// Separates the main-game leaderboard from the post-game one.
/// </summary>
public enum LeaderboardType
{
    MainGame,
    PostGame
}
