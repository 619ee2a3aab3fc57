/*
 * Shows a static background screen: entering builds the "background" screen, hands the entry data
 * as text to its ID_BackGround node, and pushes it into the Background group; leaving clears that
 * group.
 */
using UnityEngine;
using FC.State;
using FC.UI;

public class GameStateBackground : FC.State.GameState
{
	public const string StateName = "Background";

	public GameStateBackground()
	{
	}
	public override string id
    {
        get
        {
            return StateName;
        }
    }

    public override bool IsStatic
    {
        get
        {
            return true;
        }
    }

    public override void Initialize()
    {

    }

    protected override void OnEnter( object data )
    {        
        FC.UI.UIScreen screen = CreateScreen("background");
        FC.UI.UINode node = screen.GetUINode("ID_BackGround");
        // Entry data must be non-null, since ToString is called on it.
        node.SetData(data.ToString());
        PushScreen( screen, UIGroup.Background );
    }

    protected override void OnLeave()
    {
        ClearScreenGroup( UIGroup.Background );
    }
}
