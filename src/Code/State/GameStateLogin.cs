using FC.Net;
using FC.State;
using Newtonsoft.Json.Linq;

// Logs the configured account in; the login reply fills the stores, then, once all its events are handled
// (the tutorial's steps among them), the game goes to the home screen.
public class GameStateLogin : GameState
{
	public const string StateName = "login";
	public static string world;
	public static string account;
	bool home_;

	public override string id
	{
		get { return StateName; }
	}

	protected override void OnEnter(object data)
	{
		account = data as string;
		home_ = false;
		Request request = GetRequest("login");
		request.AddData("account", account);
		SendRequest(request, r => { if (home_) GotoState("chrome"); });
	}

	public override bool OnNetEvent(string id, JToken data)
	{
		if (id != "login")
		{
			return false;
		}
		world = data.Value<string>("world");
		account = data.Value<string>("account") ?? account;
		PlayerInfoUtil.OnLoginIn();
		PartyUtil.ClearData();
		KBFacebookMgr.Instance.Iniliaze();
		home_ = !((GameStateFTE)GetState(GameStateFTE.StateName)).ProcessBrokenFTE();
		return true;
	}
}
