using FC;
using Newtonsoft.Json.Linq;

// Reads the static tables the server sends in store "gds".
public static class GDSUtil
{
	static JObject gds
	{
		get { return Facade.Instance.dataStoreManager.GetValue("gds", string.Empty) as JObject; }
	}

	public static int gds_GetLevelMaxCard()
	{
		JToken row = gds?.SelectToken("level[?(@.level == " + PlayerInfoUtil.level + ")]");
		return row == null ? 0 : row.Value<int>("maxCard");
	}

	public static GDS_CardVO gds_GetCard(int cardId)
	{
		JToken row = gds?.SelectToken("card[?(@.baseId == " + cardId + ")]");
		return row == null ? null : row.ToObject<GDS_CardVO>();
	}
}

public class GDS_CardVO : DeckItemVO
{
}
