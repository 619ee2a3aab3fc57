/*
 * Shows a loading screen while connection requests are outstanding, counting "OnConnecting"
 * events. A true event increments the count and pushes the screen unless this state is on top. A
 * false event decrements the count, never below zero, and clears the LoadingScreen group when the
 * count reaches zero.
 */
using UnityEngine;
using FC.State;
using FC.UI;

public class GameStateConnecting : FC.State.GameState
{
    public const string StateName = "connecting";

    public GameStateConnecting()
    {
    }

    ///////////////////////
    // IGameState
    ///////////////////////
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
        FC.Facade.Instance.emitter.On<bool>("OnConnecting", OnConnecting);
    }

    private void OnConnecting( bool connect )
    {
        if(connect)
        {
            mRefCount++;
            if(GetTopStateName( ) != StateName)
            {
                PushScreen(CreateScreen(StateName), UIGroup.LoadingScreen);
            }
        }
        else
        {
            mRefCount--;
            if(mRefCount < 0)
            {
                mRefCount = 0;
            }
            if(mRefCount == 0)
            {
                ClearScreenGroup(UIGroup.LoadingScreen);
            }
        }
    }

    int mRefCount = 0;
}
