// A card the player owns (store "card"), or a card of the static table.
public class DeckItemVO
{
	public int gid;
	public string name;
	public int baseId;
	public int star;
	public int HP;
	public int ATK;
	public int evolveLevel;
}

public class DeckProxy
{
	public enum PartyType
	{
		QUEST,
		ARENA
	}
}

public class S_PlyaerInfoFix
{
}
