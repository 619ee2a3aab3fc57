// The party screens ("MainParty", "EditParty") are not in this project: only the members callers use.
public class GameStateBaseParty
{
	public class PartyParam
	{
		public DeckProxy.PartyType partyType;

		public PartyParam(DeckProxy.PartyType partyType)
		{
			// The only thing kept is the party type passed in.
			this.partyType = partyType;
		}
	}
}

public class GameStateEditParty
{
	// Whether the party cells take drag-and-drop physics (the tutorial turns it off).
	public static bool rigidbodyEnabled = true;

	public static void AddRigidbody(bool enable)
	{
		// This only stores the flag; no Rigidbody is added or removed here.
		rigidbodyEnabled = enable;
	}
}
