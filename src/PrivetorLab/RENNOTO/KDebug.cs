/*
 * Sends log text to Unity's console; the format overload runs string.Format first.
 */
namespace RENNOTO
{
	public static class KDebug
	{
		public static void Log(string msg)
		{
			UnityEngine.Debug.Log(msg);
		}

		public static void Log(string format, params object[] args)
		{
			UnityEngine.Debug.Log(string.Format(format, args));
		}
	}
}
