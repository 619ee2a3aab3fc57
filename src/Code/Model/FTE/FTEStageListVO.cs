using System.Collections.Generic;
using Newtonsoft.Json.Linq;

// The canned server replies of the offline tutorial (Resources/config/responeJson<race>): per stage and step, the events to replay.
public class FTEStageListVO
{
	public List<FTEStageMsgVO> stages = new List<FTEStageMsgVO>();

	public List<JToken> GetMsg(int stage, int step)
	{
		foreach (FTEStageMsgVO s in stages)
		{
			if (s.stage == stage && s.step == step) return s.msgs;
		}
		return null;
	}
}

public class FTEStageMsgVO
{
	public int stage;
	public int step;
	public List<JToken> msgs = new List<JToken>();
}

// Stage/step keys of canned replies that callers pass by name.
public static class FTEConditionType
{
	public const int DoSummon = 1;
}

public static class FTEEvent_Condition
{
	public const int CommonId = 150;
}
