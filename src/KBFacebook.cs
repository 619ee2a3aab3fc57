/*
 * Lazily created singleton that connects the FacebookSNS plugin to the game. Awake gets the plugin
 * instance, OnEnable and OnDisable add and remove handlers for its login, user info and feed post
 * events, and Start initializes it. Successful login, failed login and arrived user info are
 * passed to actionHandler under action keys, while the other callbacks only log when _debug is
 * set. Share posts a feed story that links to the app URL.
 */
using UnityEngine;
using PrivetorLab.Core;

public class KBFacebook : MonoBehaviour
{
	/// <summary>
	/// Gates only the log lines in the handlers; passing events to actionHandler happens either
	/// way.
	/// </summary>
	public bool _debug = true;

	private static KBFacebook instance = null;

	public static KBFacebook Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("FacebookSNSListener").AddComponent<KBFacebook>();
			}
			return instance;
		}
	}

	/// <summary>
	/// Must be assigned before any login or user info event arrives, since those handlers call it
	/// directly.
	/// </summary>
	public IActionHandler actionHandler = null;
	/// <summary>
	/// Awake runs before OnEnable and Start, so the plugin instance is obtained before the handlers
	/// are added and Init is called.
	/// </summary>
	void Awake ()
	{
		FacebookSNS.Instance();
	}

	void OnEnable ()
	{
		//acccount
		FacebookSNSAgent.OnUserLoggedIn+=OnUserLoggedIn;
		FacebookSNSAgent.OnUserFailedToLogIn+=OnUserFailedToLogIn;
		FacebookSNSAgent.OnUserInfoArrived+=OnUserInfoArrived;
		FacebookSNSAgent.OnFailedToGetUserInfo+=OnFailedToGetUserInfo;
		//share
		FacebookSNSAgent.OnStoryPostedWithFeedDialog+=OnStoryPostedWithFeedDialog;
		FacebookSNSAgent.OnFailedToPostStoryWithFeedDialog+=OnFailedToPostStoryWithFeedDialog;
	}

	/// <summary>
	/// Removes the same six handlers, so a disabled or destroyed listener stops receiving plugin
	/// events.
	/// </summary>
	void OnDisable ()
	{
		//acccount
		FacebookSNSAgent.OnUserLoggedIn-=OnUserLoggedIn;
		FacebookSNSAgent.OnUserFailedToLogIn-=OnUserFailedToLogIn;
		FacebookSNSAgent.OnUserInfoArrived-=OnUserInfoArrived;
		FacebookSNSAgent.OnFailedToGetUserInfo-=OnFailedToGetUserInfo;
		//share
		FacebookSNSAgent.OnStoryPostedWithFeedDialog-=OnStoryPostedWithFeedDialog;
		FacebookSNSAgent.OnFailedToPostStoryWithFeedDialog-=OnFailedToPostStoryWithFeedDialog;
	}

	// Use this for initialization
	void Start ()
	{
		FacebookSNS.Instance().Init("YOUR_FACEBOOK_APP_ID",
		                            "YOUR_FACEBOOK_APP_SECRET",
		                            false,
		                            false,
		                            true,
		                            true,
		                            true,
		                            false,
		                            false,
		                            false,
		                            false,
		                            string.Empty,
		                            string.Empty);

		FC.Debug.Log("FacebookSNS Init\n");
	}

	/// <summary>
	/// The result comes back through OnUserLoggedIn or OnUserFailedToLogIn.
	/// </summary>
	public void login()
	{
		FC.Debug.Log("login with facebook\n");
		FacebookSNS.Instance().Login();
	}

	void OnUserLoggedIn ()
	{
		if (_debug)
			FC.Debug.Log(this.GetType().ToString() + " - OnUserLoggedIn() Fired.");
		// Passes no payload; the user details are forwarded separately from OnUserInfoArrived
		// under AC_LOGIN_WITH_FACEBOOK.
		actionHandler.handleAction(FacebookConstants.AC_ON_FACEBOOK_LOGIN_OK, null, this);
	}

	void OnUserFailedToLogIn (string err)
	{
		if (_debug)
			FC.Debug.Log(this.GetType().ToString() + " - OnUserFailedToLogIn() Fired. Error: "+err);
		actionHandler.handleAction(FacebookConstants.AC_ON_FACEBOOK_LOGIN_FAIL, null, this);
	}

	void OnUserInfoArrived (FacebookUserInfo userInfo)
	{
		if (_debug)
			FC.Debug.Log(this.GetType().ToString() + " - OnUserInfoArrived Fired. id -> "+userInfo.id
				+ ", userName -> "+userInfo.userName
				+ ", firstName -> "+userInfo.firstName
				+ ", middleName -> "+userInfo.middleName
				+ ", lastName -> "+userInfo.lastName
				+ ", name -> "+userInfo.name
				+ ", gender -> "+userInfo.gender
				+ ", email -> "+userInfo.email
				+ ", locale -> "+userInfo.locale
				+ ", birthday -> "+userInfo.birthday
				+ ", link -> "+userInfo.link
				+ ", country -> "+userInfo.country
				+ ", state -> "+userInfo.state
				+ ", city -> "+userInfo.city
			);
		actionHandler.handleAction(FacebookConstants.AC_LOGIN_WITH_FACEBOOK, userInfo, this);
	}

	/// <summary>
	/// Unlike a login failure, this failure is only logged and is not passed to actionHandler.
	/// </summary>
	void OnFailedToGetUserInfo (string err)
	{
		if (_debug)
			FC.Debug.Log(this.GetType().ToString() + " - OnFailedToGetUserInfo() Fired. Error: "+err);
	}

	/// <summary>
	/// The link is always the app URL from AppMgr, and the first and last feed dialog arguments are
	/// passed as null.
	/// </summary>
	public void Share(string name, string caption, string description, string pictureURL)
	{
		string linkUrl = AppMgr.Instance.GetAppUrl(); //game store download address
		FC.Debug.Log("Share, name: "+ name + ", caption: " + caption + ", description: " + description + ", pictureURL: " + pictureURL + ", link:" + linkUrl);
		FacebookSNS.Instance().PostStoryWithFeedDialog(null, name , caption, description, linkUrl, pictureURL, null);
	}

	/// <summary>
	/// Post results, success or failure, are only logged.
	/// </summary>
	void OnStoryPostedWithFeedDialog (string storyId)
	{
		if (_debug )
			FC.Debug.Log(this.GetType().ToString() + " - OnStoryPostedWithFeedDialog() Fired. storyId: "+storyId);
	}

	void OnFailedToPostStoryWithFeedDialog (string err)
	{
		if (_debug)
			FC.Debug.Log(this.GetType().ToString() + " - OnFailedToPostStoryWithFeedDialog() Fired. Error: "+err);
	}
}
