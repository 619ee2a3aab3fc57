/// <summary>
/// String keys for the Facebook login actions that are passed to handleAction.
/// </summary>
public class FacebookConstants
{
	public const string AC_LOGIN_WITH_FACEBOOK = "ac_login_with_facebook";
	public const string AC_ON_FACEBOOK_LOGIN_OK = "ac_on_facebook_login_ok";
	public const string AC_ON_FACEBOOK_LOGIN_FAIL = "ac_on_facebook_login_fail";
}
