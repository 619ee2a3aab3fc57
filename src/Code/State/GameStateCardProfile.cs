using FC;
using FC.State;

// Entry points of the card profile screen (not in this project, id "CardProfile").
public class GameStateCardProfile
{
	public const string StateName = "CardProfile";

	// withFte starts the card-profile tutorial (FTE stage 6).
	public static void ShowCardProfile(object cardData, bool withFte)
	{
		CardProfileData data = new CardProfileData();
		// A cardData that isn't a DeckItemVO leaves item null.
		data.item = cardData as DeckItemVO;
		GameState.PushState(StateName, data);
		// The tutorial event fires after the push, so the profile state is already on the stack.
		if (withFte) Facade.Instance.emitter.Emit<object>(GameStateFTE.FTE_Event, "BeginCardProfile");
	}

	public static void ShowCardProfile_Goto(CardProfileData data)
	{
		GameState.GotoState(StateName, data);
	}
}
