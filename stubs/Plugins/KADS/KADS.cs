// Stand-in for the ads and support SDK (Chartboost, UserVoice): it only logs.
namespace PrivetorLab.ADS
{
	public static class KADS
	{
		public static void Chartboost()
		{
			UnityEngine.Debug.Log("KADS.Chartboost");
		}

		public static void OpenUserVoice(int playerId, string playerName)
		{
			UnityEngine.Debug.Log("KADS.OpenUserVoice " + playerId + " " + playerName);
		}
	}
}
