// The server selection screen is not in this project; StringUtil reads its test switch.
public class GameStateSelectServer
{
	/// <summary>
	/// False unless set; one value shared app-wide.
	/// </summary>
	public static bool stringTest;
}
