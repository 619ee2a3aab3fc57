/*
 * Shows a faction description screen for the FTE flow and commits the player's faction choice.
 * Entering the state stores the passed faction info in a data store, pushes the screen, links the
 * portrait to that store, wires the Cancel and Confirm buttons and fills the labels with localized
 * text. Confirm records the choice locally when the FTE is offline, or sends an FTESetRace request
 * otherwise. The server's FTESetRace event then moves the game to the "chrome" state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FC.UI;
using FC.State;
using FC.Net;
using Newtonsoft.Json.Linq;

public class GameStateCardDesc:GameState
{
    public const string  StateName = "CardDesc";
    public const string CoroutinTag = "CardDescTag";
    public const string FactionDesc = "FactionDesc";
    
    public override string id 
    {
        get { return StateName; }
    }
    
    public virtual bool IsStatic
    {
        get { return false; }
    }

    //ui
    private UINode figure;
    private UINode starDesc;
    private UINode cancelBtn;
    private UINode okBtn;

    public override void Initialize ()
    {
        // Creates the store that OnEnter fills and OnConfirm reads, so it must exist before the
        // state is entered.
        CreateDataStoreClass<GameStateFaction.FactionInfo>(FactionDesc);
    }
    
    public override void Dispose ()
    {
        base.Dispose ();
    }

    public override bool OnNetEvent (string id, JToken data)
    {
        switch (id)
        {
            // This is the reply to the request sent by OnConfirm; the method returns false for
            // every id, handled or not.
            case "FTESetRace":
                GotoState("chrome", null, true);
                break;
            default:
                break;
        }
        return false;
    }

	protected override void OnEnter(object data)
	{	
        // The entry data is stored as the whole value under the empty key. OnConfirm later casts
        // its "factionID" field to int, so the entry data is expected to carry that field.
        GetDataStore(FactionDesc).SetValue(string.Empty, data);
        //ui
        UIScreen screen = CreateScreen(StateName);
        PushScreen(screen, UIGroup.Screen);
        UIReference portrait = screen.GetUINode("ID_Portait") as UIReference;
        figure = portrait.refObject;
        starDesc = screen.GetUINode("ID_StarDesc");
        cancelBtn = screen.GetUINode("Cancel");
        UIEventListener listener = UIEventListener.Get(cancelBtn.gameObject);
        listener.onClick = OnCancel;
        okBtn = screen.GetUINode("Confirm");
        listener = UIEventListener.Get(okBtn.gameObject);
        listener.onClick = OnConfirm;
        // Binds the portrait to the "card" field of the same store.
        UIDataLinkPortrait.Link(figure, FactionDesc, "card", -1);
        UILabel starLabel = screen.GetUINode("StarLabel") as UILabel;
        string starString = StringUtil.GetString("fte.desc.star");
        starLabel.SetData(starString);
        UILabel manaLabel = screen.GetUINode("ManaLabel") as UILabel;
        string manaString = StringUtil.GetString("fte.desc.cost");
        manaLabel.SetData(manaString);
        UILabel upgradeLabel = screen.GetUINode("UpgradeLabel") as UILabel;
        string upgreadeString = StringUtil.GetString("fte.desc.hpatk");
        upgradeLabel.SetData(upgreadeString);
        UILabel hpatkLabel = screen.GetUINode("HpAtkLabel") as UILabel;
        string hpString = StringUtil.GetString("fte.desc.evolve");
        hpatkLabel.SetData(hpString);
        UILabel cancelLabel = screen.GetUINode("CancelLabel") as UILabel;
        string cancelString = StringUtil.GetString("common.cancel");
        cancelLabel.SetData(cancelString);
        UILabel confirmLabel = screen.GetUINode("ConfirmLabel") as UILabel;
        string confirmString = StringUtil.GetString("sidebar.faction.confirm");
        confirmLabel.SetData(confirmString);
	}
	

	protected override void OnLeave()
	{
        ClearScreensCreated();
	}
	
	private void SetMenu()
	{
	}

    /// <summary>
    /// Hides the star description, replays the figure's position tween from the start, then fades
    /// the description to opaque over one second. It calls SetMenu one second after starting.
    /// </summary>
    private IEnumerator PlayDescAnim()
    {
        starDesc.color = new Color(1f, 1f, 1f, 0f);
        UITweenPosition tween = figure.GetComponent<UITweenPosition>();
        tween.ResetToBeginning();
        tween.PlayForward();
        yield return new WaitForSeconds(0.5f);
        UITweenColor.Begin(starDesc.gameObject, 1f, new Color(1, 1, 1, 1));
        yield return new WaitForSeconds(0.5f);
        SetMenu();
    }

    private void OnConfirm(GameObject obj)
    {
        // The offline branch records the choice through GameStateFTE's static members instead of
        // contacting the server.
        if (GameStateFTE.IsOfflineFte)
        {
            int factionID = (int)GetDataStore(FactionDesc).GetValue("factionID");
            GameStateFTE.FTESelectRace = factionID;
            GameStateFTE.EmitFTEMsgs(1000, 1);
            GameStateFTE gameState = FC.Facade.Instance.stateManager.GetState("FTE") as GameStateFTE;
            // The BI report is skipped if no state registered as "FTE" is a GameStateFTE.
            if (gameState != null)
                gameState.SendFTEBI(1, 30);
        }
        else
        {
            Request request = GetRequest("FTESetRace");
            int factionID = (int)GetDataStore(FactionDesc).GetValue("factionID");
            request.AddData("race", factionID);
            SendRequest(request, null);
            // Both branches record FTE step 1000, 1.
            FTEMessageRecord.SetFTEStep(1000, 1);
        }
    }

    private void OnCancel(GameObject obj)
    {
        PopState(); 
    }

}
