/*
 * Turns one buff entry's JSON into an icon. OnDataChanged reads effectId, looks up the skill
 * effect record and gives its image path to the UINode on the same object. Link attaches or reuses
 * the component on a node, binds it to a store id and path, then calls Sync.
 */
using FC;
using FC.DS;
using FC.UI;
using FC.Net;
using Newtonsoft.Json.Linq;

public class UIDataLinkBattleBuff : UIDataLink  
{

	public override void OnDataChanged(object data)
	{
		if(data is JObject)
		{
			JObject buffObj = (data as JObject);
			// Entries without effectId are skipped, and the icon keeps whatever it showed before.
			if(buffObj.Property("effectId")==null)
			{
				return;
			}
			string effectId = buffObj["effectId"].ToString();
			GDS_SkillEffect effect = GDSUtil.getSkillEffect(effectId);
			// The path stays empty when no effect matches, and the icon is still given that empty
			// path.
			string figPath = string.Empty;
			if(effect!=null)
			{
				figPath = effect.effectImg;
				Debug.LogWarning("+++++++++++find effectImg "+effect.effectImg);
			}
			else
			{
				Debug.LogError("can not find effectImg "+effectId);
			}

			UINode buffIcon = GetComponent<UINode>();
			if(buffIcon!=null)
			{
				buffIcon.SetData(figPath);
			}
		}
	}

	public static UIDataLinkBattleBuff Link(UINode go, string dsID, string path)
	{
		UIDataLinkBattleBuff link = go.GetComponent<UIDataLinkBattleBuff>();
		if (link == null)
		{
			link = go.gameObject.AddComponent<UIDataLinkBattleBuff>();
		}
		link.dataStoreID = dsID;
		link.dataPath = path;
		link.Sync();
		return link;
	}
}
