/*
 * Each property reads its key afresh from the "globalinfo" store; nothing is cached.
 */
using FC;
using FC.DS;

// Reads store "globalinfo" (beginner offer, bound Facebook id) and formats countdowns.
public static class GlobalInfoUtil
{
	/// <summary>
	/// Looked up through Facade.Instance on every call, so values follow the current Facade's
	/// store.
	/// </summary>
	static T Get<T>(string key)
	{
		DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("globalinfo");
		// An unregistered store yields the type's default: false, 0 or null, which facebookId
		// turns into an empty string.
		return ds != null ? ds.GetValue<T>(key) : default(T);
	}

	public static bool haveBeginOffer { get { return Get<bool>("haveBeginOffer"); } }
	public static int endTime { get { return Get<int>("endTime"); } }
	public static int beginnerOfferGems { get { return Get<int>("beginnerOfferGems"); } }
	public static int beginnerOfferCardID { get { return Get<int>("beginnerOfferCardID"); } }
	public static int beginnerOfferCardCount { get { return Get<int>("beginnerOfferCardCount"); } }
	public static int beginnerOfferTicket { get { return Get<int>("beginnerOfferTicket"); } }
	public static int beginnerOfferAP { get { return Get<int>("beginnerOfferAP"); } }
	public static int beginnerOfferBP { get { return Get<int>("beginnerOfferBP"); } }
	public static string facebookId { get { return Get<string>("facebookId") ?? string.Empty; } }

	// "h,m,s" with units, e.g. "5h,07m,09s".
	public static string ts2HSMWithUnit(int seconds)
	{
		// Negative input shows "0h,00m,00s"; hours are not capped, so 90000 gives "25h,00m,00s".
		if (seconds < 0) seconds = 0;
		return string.Format("{0}h,{1:D2}m,{2:D2}s", seconds / 3600, seconds / 60 % 60, seconds % 60);
	}
}
