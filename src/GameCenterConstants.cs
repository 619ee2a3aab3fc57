/// <summary>
/// Holds three string keys naming successful auth, achievement update and leaderboard update
/// actions.
/// </summary>
public class GameCenterConstants
{
	public const string AC_ON_AUTH_OK = "AC_ON_AUTH_OK";
	public const string AC_ON_ACHIEVEMENT_UPDATE_OK = "AC_ON_ACHIEVEMENT_UPDATE_OK";
	public const string AC_ON_LEADERBOARD_UPDATE_OK = "AC_ON_LEADERBOARD_UPDATE_OK";
}
