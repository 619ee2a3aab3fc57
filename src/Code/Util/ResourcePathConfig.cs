/*
 * Maps a reward's type and id to an icon path and, for most kinds, to localized name and
 * description text fetched through StringUtil. Ids of 10000 and above use flat "item_"/"vitem_"
 * icon names instead of folder paths.
 */
using UnityEngine;

public class ResourcePathConfig
{
	public ResourcePathConfig()
	{
	}

	public static bool IsOTAItem(int Id)
	{
		return Id >= 10000;
	}
	
    // path for icon & string
    public static void ItemPathConfig(int type, int id, ref string name, ref string desc, ref string fix_icon)
    {
        switch(type)
        {
        // Only the icon is set for cards; the name and description passed in are left unchanged.
        case PropertyUtil.TypeCard:
            fix_icon = "Cards/126_126/" + id;
            break;
        case PropertyUtil.TypeItem:
            if(IsOTAItem(id))
		    {
                fix_icon = "item_"	+ id;
		    }
            else
		    {
			    fix_icon = "Item/"		+ id;	
		    }
            name = StringUtil.GetString("item.name." + id);
            desc = StringUtil.GetString("item.desc." + id);
            break;
        default:
            // Covers resource and other types. For ids below 10000, type 3 with id 4 gives
            // "VItem/3/4" and the key "vitem.name_3.sub_4"; for ids of 10000 and above only the
            // icon is set.
            if(IsOTAItem(id))
            {
                fix_icon = "vitem_" + type + "_" + id;
            }
            else
            {
                fix_icon = "VItem/" + type + "/" + id;
                name = StringUtil.GetString("vitem.name_" + type + ".sub_" + id);
                desc = StringUtil.GetString("vitem.desc_" + type + ".sub_" + id);
            }
            break;
        }
    }
}
