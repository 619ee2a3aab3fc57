using System.Collections.Generic;
using FC;
using FC.State;
using FC.UI;
using Newtonsoft.Json.Linq;

// Queue of the popups that follow a quest event (level up, then the stats screen): one shows at a time.
public class QuestEventMgr
{
	public const string ApplyPointState = "ApplyPoint";

	static QuestEventMgr instance_;
	static Facade facade_;
	static Dictionary<int, UIScreen> masks_ = new Dictionary<int, UIScreen>();

	Queue<KeyValuePair<string, object>> commands_ = new Queue<KeyValuePair<string, object>>();
	bool running_;

	// one queue per Facade (a new login makes a new Facade)
	public static QuestEventMgr Instance
	{
		get
		{
			if (instance_ == null || facade_ != Facade.Instance)
			{
				facade_ = Facade.Instance;
				instance_ = new QuestEventMgr();
			}
			return instance_;
		}
	}

	// A "ScreenMask" screen in that group, under the popup pushed after it.
	public static void ShowMask(bool show, int group)
	{
		ScreensManager screens = Facade.Instance.screensManager;
		UIScreen mask;
		if (masks_.TryGetValue(group, out mask))
		{
			screens.DestroyScreen(mask);
			masks_.Remove(group);
		}
		if (show)
		{
			mask = screens.CreateScreen("ScreenMask");
			screens.PushScreen(mask, group);
			masks_[group] = mask;
		}
	}

	// The popup reads its level-up from store "ds_levelup": each queued one puts its own there when it shows.
	public void PushLevelUpCommand(JToken data)
	{
		Push("levelup", data);
	}

	public void PushApplyPointCommand()
	{
		Push(ApplyPointState, null);
	}

	// The shown popup is closed: show the next one.
	public void ActionFinished()
	{
		running_ = false;
		Next();
	}

	void Push(string state, object data)
	{
		commands_.Enqueue(new KeyValuePair<string, object>(state, data));
		Next();
	}

	void Next()
	{
		while (!running_ && commands_.Count > 0)
		{
			KeyValuePair<string, object> c = commands_.Dequeue();
			running_ = GameState.GetState(c.Key) != null;
			if (c.Key == "levelup") GameState.GetDataStore("ds_levelup").SetValue("", c.Value);
			GameState.PushState(c.Key, c.Value);
		}
	}
}
