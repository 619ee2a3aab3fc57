// A price as the arena data gives it: type (1 item, 3 resource), subType (item id or resource), count.
public class GDS_Cost
{
	public string type;
	public string subType;
	public int count;
}

// A row of the static table gds "skillEffect": the icon of a battle buff.
public class GDS_SkillEffect
{
	public string effectImg;
}
