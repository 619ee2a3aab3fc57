/*
 * Lazily creates a single AppleGameCenter component on a new GameObject the first time Instance is
 * read.
 */
using UnityEngine;


public class AppleGameCenter : GameCenterBase {

	private static AppleGameCenter instance = null;

	public static AppleGameCenter Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("AppleGameCenter").AddComponent<AppleGameCenter>();
			}
			return instance;
		}
	}
}
