// The Game Center dialog is outside the fragment; PlayerInfoUtil reads the data it keeps.
public class GameStateGameCenterDialog
{
	public static BasePlayerInfo mGameCenterData;
}
