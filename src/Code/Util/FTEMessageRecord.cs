using System.Collections.Generic;
using FC.Net;
using FC.State;
using Newtonsoft.Json.Linq;

// Records the tutorial steps the player reached; Flush uploads them in one request.
public static class FTEMessageRecord
{
	static List<JObject> steps_ = new List<JObject>();

	public static void SetFTEStep(int stage, int step)
	{
		JObject o = new JObject();
		o["fte"] = stage;
		o["step"] = step;
		steps_.Add(o);
	}

	public static void Flush()
	{
		if (steps_.Count == 0)
		{
			return;
		}
		Request request = GameState.GetRequest("fteRecord");
		request.AddData("steps", new JArray(steps_));
		GameState.SendRequest(request);
		steps_.Clear();
	}
}
