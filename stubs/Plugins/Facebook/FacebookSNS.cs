// Stand-in for the Facebook SNS plug-in (FacebookSNS, FacebookSNSAgent, FacebookUserInfo): no network,
// Login() answers at once with the logged-in event, then the user info of one stand-in user.
using System;

public class FacebookSNS
{
	private static FacebookSNS instance;

	public static FacebookSNS Instance()
	{
		if (instance == null)
		{
			instance = new FacebookSNS();
		}
		return instance;
	}

	public void Init(string appId, string appSecret, bool a, bool b, bool c, bool d, bool e, bool f, bool g, bool h, bool i, string s1, string s2)
	{
	}

	public void Login()
	{
		FacebookSNSAgent.UserLoggedIn(new FacebookUserInfo { id = "100000000000001", userName = "standin.user", firstName = "Standin", lastName = "User", name = "Standin User", locale = "en_US" });
	}

	public void PostStoryWithFeedDialog(string to, string name, string caption, string description, string link, string picture, string extra)
	{
		FacebookSNSAgent.StoryPosted("standin_story");
	}
}

public static class FacebookSNSAgent
{
	public static event Action OnUserLoggedIn;
	public static event Action<string> OnUserFailedToLogIn;
	public static event Action<FacebookUserInfo> OnUserInfoArrived;
	public static event Action<string> OnFailedToGetUserInfo;
	public static event Action<string> OnStoryPostedWithFeedDialog;
	public static event Action<string> OnFailedToPostStoryWithFeedDialog;

	internal static void UserLoggedIn(FacebookUserInfo user)
	{
		OnUserLoggedIn?.Invoke();
		OnUserInfoArrived?.Invoke(user);
	}

	internal static void StoryPosted(string storyId)
	{
		OnStoryPostedWithFeedDialog?.Invoke(storyId);
	}
}

public class FacebookUserInfo
{
	public string id, userName, firstName, middleName, lastName, name, gender, email, locale, birthday, link, country, state, city;
}
