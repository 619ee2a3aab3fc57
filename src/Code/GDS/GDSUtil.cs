/*
 * Every lookup reads the JObject at the root of store "gds" on each call, so results follow
 * whatever the latest reply stored. gdsVO keeps one typed copy and rebuilds it only when that root
 * object changes. The row lookups either build JSONPath filters with the id embedded in them or
 * scan an array. They return null (0 for the card cap) when the store, the table or the row is
 * missing.
 */
using FC;
using Newtonsoft.Json.Linq;

// Reads the static tables the server sends in store "gds".
public static class GDSUtil
{
	static JObject gds
	{
		get { return Facade.Instance.dataStoreManager.GetValue("gds", string.Empty) as JObject; }
	}

	static JObject parsed_;
	static GDS_VO gdsVO_;

	// Parsed once per reply that sets the store, not on every read.
	public static GDS_VO gdsVO
	{
		get
		{
			JObject root = gds;
			// This is a reference comparison: storing a new JObject causes a reparse, but edits
			// inside the same JObject do not, and a missing store yields an empty GDS_VO.
			if (gdsVO_ == null || root != parsed_)
			{
				parsed_ = root;
				gdsVO_ = root?.ToObject<GDS_VO>() ?? new GDS_VO();
			}
			return gdsVO_;
		}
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

	public static bool IsHaveCostData(GDS_Cost[] data)
	{
		return data != null && data.Length > 0;
	}

	public static DeckItemVO GetCard(string cardId)
	{
		int id;
		return int.TryParse(cardId, out id) ? gds_GetCard(id) : null;
	}

	public static GDS_SkillEffect getSkillEffect(string effectId)
	{
		JArray rows = gds?["skillEffect"] as JArray;
		if (rows == null) return null;
		foreach (JToken row in rows)
		{
			if ((string)row["effectId"] == effectId) return row.ToObject<GDS_SkillEffect>();
		}
		return null;
	}

	public static System.Collections.Generic.List<ComboItemVO> GetComboListByCardID(int baseId)
	{
		System.Collections.Generic.List<ComboItemVO> list = new System.Collections.Generic.List<ComboItemVO>();
		JArray rows = gds?["combo"] as JArray;
		if (rows == null) return list;
		foreach (JToken row in rows)
		{
			ComboItemVO combo = row.ToObject<ComboItemVO>();
			// A combo matches if the card id appears anywhere in its cards; for example, cards [3,
			// 7] matches baseId 7, while a combo with null cards never matches.
			if (combo.cards != null && System.Array.IndexOf(combo.cards, baseId) >= 0) list.Add(combo);
		}
		return list;
	}
}

public class GDS_CardVO : DeckItemVO
{
}
