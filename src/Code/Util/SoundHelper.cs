using UnityEngine;

// Keeps what plays: the background music (and a saved one), the ambience loop and the last effect.
public static class SoundHelper
{
	public const string DefaultBG = "MUS/Home";

	public static string currentBG { get; private set; }
	public static string savedBG { get; private set; }
	public static string currentAMB { get; private set; }
	public static string lastSFX { get; private set; }

	static AudioClip Load(string path)
	{
		return Resources.Load<AudioClip>("Sound/" + path);
	}

	public static void PlaySFX(string path, int channel = 0)
	{
		if (Load(path) != null) lastSFX = path;
	}

	public static void PlayBG(string path, bool loop = true, int channel = 0)
	{
		if (Load(path) != null) currentBG = path;
	}

	public static void SaveCurrentBG()
	{
		savedBG = currentBG;
	}

	// Back to the saved music if one was saved, else the home music.
	public static void PlayDefaultBG()
	{
		PlayBG(string.IsNullOrEmpty(savedBG) ? DefaultBG : savedBG);
		savedBG = null;
	}

	public static void PlayAMB(string path)
	{
		if (Load(path) != null) currentAMB = path;
	}

	public static void StopAMB()
	{
		currentAMB = null;
	}
}
