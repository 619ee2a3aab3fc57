// A combo of the static table (gds "combo"): the cards that together trigger it.
public class ComboItemVO
{
	public int comboId;
	public int[] cards;
}
