// The Game Center dialog is not in this project; PlayerInfoUtil reads the data it keeps.
public class GameStateGameCenterDialog
{
	/// <summary>
	/// Static, so every reader shares it; null until assigned.
	/// </summary>
	public static BasePlayerInfo mGameCenterData;
}
