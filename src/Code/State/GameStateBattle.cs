using FC.State;
using Newtonsoft.Json.Linq;

// Entry points of the battle, whose screen is not in this project: each pushes "battle" with its parameters.
public class GameStateBattle
{
	public const string StateName = "battle";

	public static void BattlePVE(int battleId)
	{
		JObject data = new JObject();
		// A PVE battle carries only battleId.
		data["battleId"] = battleId;
		GameState.PushState(StateName, data);
	}

	public static void BattlePVP(string player, string bigArena, string childArena)
	{
		JObject data = new JObject();
		// A PVP battle carries the three strings unchanged, under these keys.
		data["player"] = player;
		data["bigArena"] = bigArena;
		data["childArena"] = childArena;
		GameState.PushState(StateName, data);
	}
}

public enum BattleSceneType
{
	CommonBattleScene,
	LevelBossScene,
	GuildSummonBossScene,
	GuildQuestBossScene,
	CommonBossScene
}

public class BattleVersusController
{
}
