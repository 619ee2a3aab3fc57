// A help entry (gds "help": section key -> entries); the strings are keys.
public class GDS_HelpItem
{
	public string button;
	public int buttonId;
	public string title;
	public string content;
}
