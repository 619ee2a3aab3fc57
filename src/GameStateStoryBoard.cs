/*
 * Plays the three-page intro story. OnEnter pushes a clickable screen, attaches a typewriter
 * UIPrintWriter to the story label and resets to page 0. OnShow shows the current page. A click
 * finishes the typing if it is still running, and otherwise advances. After the last page it goes
 * to the "FactionSelect" state.
 */
using UnityEngine;

using FC;
using FC.UI;
using FC.State;
using Newtonsoft.Json.Linq;
using System.Text;

public class GameStateStoryBoard : GameState
{
	// Official Implements

	public const string StateName = "StoryBoard";

	public override string id { get { return StateName; } }
	
	public virtual bool IsStatic { get { return false; } }
	
	public override void Initialize()
	{
	}
	
	public override void Dispose()
	{
		base.Dispose();
	}
	
	public override bool OnNetEvent(string id, JToken data)
	{
		return false;
	}


	#region TMP
	class StoryInfo
	{
		public StoryInfo(string stringKey, string bgname)
		{
			stringID = stringKey;
			bg = bgname;
		}

		public string stringID;
		public string bg;
	}

	#endregion
	/// <summary>
	/// Each page pairs a string key for the text with a background path sent to the "Background"
	/// state.
	/// </summary>
	StoryInfo[] stories = 
	{
		new StoryInfo("faction1.story1", "Art/FTE/bg/01"),
		new StoryInfo("faction1.story2", "Art/FTE/bg/02"),
		new StoryInfo("faction1.story3", "Art/FTE/bg/03")
	};

	int currIndex = 0;

	UINode storyText;
	UIPrintWriter storyPinter;

	protected override void OnEnter (object data)
	{
		// These set the loading screen's progress to full, with a smoothing factor, as the story
		// starts.
		GameStateLoading.progress = 1;
		GameStateLoading.smooth = 0.1F;

		UIScreen screen = CreateScreen (StateName);
		PushScreen (screen);
		// The screen is marked clickable so the whole screen receives the OnClick listener
		// attached below.
		screen.click = true;
		UIEventListener.Get(screen.gameObject).onClick = OnClick;

		storyText = screen.GetUINode("ID_StoryString");
		storyPinter = storyText.gameObject.AddComponent<UIPrintWriter>();

		currIndex = 0;

		SoundHelper.PlayBG("MUS/FTE");
	}
	protected override void OnLeave ()
	{
		base.PopScreen ();
	}

	/// <summary>
	/// The first page appears on show, not on enter, which also redraws the current page whenever
	/// the state is shown again.
	/// </summary>
	protected override void OnShow()
	{
		UpdateStep();
	}
	
	/// <summary>
	/// A click during typing only completes the text. With three pages, the third click after the
	/// text is done moves from index 2 to 3, which is past the end, and leaves for faction
	/// selection.
	/// </summary>
	void OnClick(GameObject obj)
	{
		if (!storyPinter.IsFinished())
		{
			storyPinter.Finish();
			return;
		}

		currIndex++;
		if (currIndex >= stories.Length)
		{
			GameState.GotoState("FactionSelect");
			return;
		}	

		UpdateStep();
	}

	/// <summary>
	/// Text, sound and background all read currIndex, which callers keep below stories.Length.
	/// </summary>
	void UpdateStep()
	{
		storyPinter.SetText(StringUtil.GetString(stories[currIndex].stringID));
		SoundHelper.PlaySFX("SFX/FTE/Scroll");

		GameState.ActiveState("Background" , stories[currIndex].bg);
	}
}
