/*
 * Pairs a deck item with an animation flag, on by default.
 */
using FC.Net;
using FC.DS;
using FC.UI;
using FC;

public class CardProfileData
{
	public DeckItemVO item;
	public bool isAnimationEnable = true;
}
