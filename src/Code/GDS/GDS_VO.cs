/*
 * This type is the target of ToObject in GDSUtil.gdsVO. Its tables start empty, so when the JSON
 * lacks a table, readers iterate nothing instead of meeting null.
 */
using System.Collections.Generic;

// The parsed "gds" store (GDSUtil.gdsVO): the static tables the callers read by name.
public class GDS_VO
{
	public List<GDS_CrestColor> CrestColor = new List<GDS_CrestColor>();
	public List<GDS_CrestShape> CrestShape = new List<GDS_CrestShape>();
	public List<GDS_CrestStyle> CrestStyle = new List<GDS_CrestStyle>();
	public List<GDS_CrestEmblem> CrestEmblem = new List<GDS_CrestEmblem>();
	/// <summary>
	/// Keyed by help section; each value holds that section's entries in the order the JSON lists
	/// them.
	/// </summary>
	public Dictionary<string, GDS_HelpItem[]> help = new Dictionary<string, GDS_HelpItem[]>();
}

public class GDS_CrestColor
{
	public int CrestColorID;
	public int CrestColorR;
	public int CrestColorG;
	public int CrestColorB;
	public int CrestColorType;
}

public class GDS_CrestShape
{
	public int CrestShapeID;
}

public class GDS_CrestStyle
{
	public int CrestStyleID;
}

public class GDS_CrestEmblem
{
	public int CrestEmblemID;
}
