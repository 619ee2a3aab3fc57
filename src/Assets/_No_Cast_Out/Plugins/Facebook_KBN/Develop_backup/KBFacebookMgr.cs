/*
 * Routes Facebook login events to a getOpenIdInfo server request and decides whether a login
 * dialog may open. Iniliaze must run first so KBFacebook.Instance reports actions back through
 * handleAction. A user id triggers at most one getOpenIdInfo request, and a success event marks
 * Facebook as authorized. After that, LoginFacebook shows a confirm dialog instead of logging in
 * again.
 */
using UnityEngine;
using PrivetorLab.Core;

public class KBFacebookMgr : IActionHandler {

	/// <summary>
	/// Created lazily on first Instance access, with no locking.
	/// </summary>
	static KBFacebookMgr mInstance;
	public static KBFacebookMgr Instance {
		get {
			if (mInstance == null) {
				mInstance = new KBFacebookMgr();
			}
			return mInstance;
		}
	}

	protected KBFacebook innerView;

	//fb是否已经授权
	private bool mAuthed = false;
	//防止重复请求一次
	private bool mSendFlag = false;

	/// <summary>
	/// Must precede LoginFacebook, which calls innerView.login().
	/// </summary>
	public void Iniliaze () {
		innerView = KBFacebook.Instance;
		innerView.actionHandler = this;
	}

	public void handleAction(string action, object data, object sender)
	{
		switch(action)
		{
		case FacebookConstants.AC_LOGIN_WITH_FACEBOOK:
			FacebookUserInfo userInfo = data as FacebookUserInfo;
			OnLoginFaceBook(userInfo.id);
			break;
		case FacebookConstants.AC_ON_FACEBOOK_LOGIN_OK:
			// Only this event sets mAuthed, and nothing here clears it.
			mAuthed = true;
			break;
		case FacebookConstants.AC_ON_FACEBOOK_LOGIN_FAIL:
			FC.Debug.Log("facebook login failed!!");
			break;
		default:
			break;
		}
	}

	void OnLoginFaceBook(string id)
	{
		if (!string.IsNullOrEmpty(id)) {
			if (!mSendFlag) {

				FC.Net.Request request = FC.Facade.Instance.GetRequest("getOpenIdInfo");
				if (request != null) {
					// The flag is set only once a request exists, so a null GetRequest still
					// allows a retry; after sending, later ids are logged and dropped.
					mSendFlag = true;
					//必选字段
					request.AddData("naid", KID.naid);
					request.AddData("openid",  id);
					request.AddData("type", "facebook");
					FC.Facade.Instance.SendRequest(request, null);
				}
			} else {
				FC.Debug.Log("OnLoginFaceBook Refuse Duplication Send");
			}
		} else {
			FC.Debug.LogError("OnLoginFaceBook not valid id param!!");
		}

	}

	/// <summary>
	/// 登陆或请求登录facebook
	/// 如果登录玩家就已经授权了，就能获取到他的信息了
	/// 如果需要授权，会自动向facebook发起请求
	/// </summary>
	public void LoginFacebook()
	{
		string facebookId = GlobalInfoUtil.facebookId;
		//已绑定 || fb已经授权了
		if(mAuthed || !string.IsNullOrEmpty(facebookId))
		{
			FC.Debug.Log("can not pop  up the facebook dialog\n");
			string tips = StringUtil.GetString("facebook.alreadylogin", string.Empty);
			ConfirmDialogeData dialog = new ConfirmDialogeData(tips,string.Empty);
			FC.Facade.Instance.stateManager.PushState("confirmDialoge", dialog);
		}
		else
		{
			FC.Debug.Log("can pop  up the facebook dialog\n");
			innerView.login();
		}
	}
}
