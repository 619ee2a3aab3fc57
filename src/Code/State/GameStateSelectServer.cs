// The server selection screen is outside the fragment; StringUtil reads its test switch.
public class GameStateSelectServer
{
	public static bool stringTest;
}
