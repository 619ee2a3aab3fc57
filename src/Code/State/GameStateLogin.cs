using FC.Net;
using FC.State;
using Newtonsoft.Json.Linq;

// Logs the configured account in; the login reply fills the stores, then the game goes to the home screen.
public class GameStateLogin : GameState
{
	public const string StateName = "login";
	public static string world;
	public static string account;

	public override string id
	{
		get { return StateName; }
	}

	protected override void OnEnter(object data)
	{
		account = data as string;
		Request request = GetRequest("login");
		request.AddData("account", account);
		SendRequest(request);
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
		if (!((GameStateFTE)GetState(GameStateFTE.StateName)).ProcessBrokenFTE())
		{
			GotoState("chrome");
		}
		return true;
	}
}
