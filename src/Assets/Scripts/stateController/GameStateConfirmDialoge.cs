/*
 * Shows a modal confirmation dialog. On enter it pushes a mask screen and the "confirmDialoge"
 * screen into the Dialog group, fills in the description, and shows the OK, Cancel or Buy panels
 * according to the button flag in ConfirmDialogeData. Each button handler pops the state when the
 * data allows it, then calls the data's callback with true for OK or Buy and false for Cancel.
 * While the dialog is open, its visible OK and Cancel buttons are registered with
 * EscapeResponseManager, and they are unregistered on leave. Emitting UpdateContent with new data
 * refreshes the open dialog's text and panels.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC;
using FC.State;
using FC.UI;

class GameStateConfirmDialoge : FC.State.GameState
{
	public const string StateName = "confirmDialoge";
    public const string UpdateContent = "GameStateConfirmDialoge_updateContent";

	/// <summary>
	/// This field outlives one visit to the state. While the stored data is locked, later entries
	/// keep it and ignore the data they are given.
	/// </summary>
	ConfirmDialogeData confirmDialogeData;

    private FC.UI.UIScreen confirmDialoge = null;
    private FC.UI.UINode okPanel = null;
    private FC.UI.UINode cancelPanel = null;
    private FC.UI.UIScreen backMaskScreen = null;

	public GameStateConfirmDialoge()
	{
	}

	///////////////////////
	// IGameState
	///////////////////////
	public override string id 
	{
		get {
			return StateName;
		}
	}
	
    /// <summary>
    /// Returning false keeps the previous state visible beneath the mask.
    /// </summary>
    public override bool HidePrevious
    {
        get
        {
            return false;
        }
    }
    
	public override void Initialize()
	{
        Facade.Instance.emitter.On<ConfirmDialogeData>( UpdateContent, OnUpdateContent);
	}

    public override void Dispose()
    {
        base.Dispose();
    }

    ///////////////////////
    // LC
    ///////////////////////
    protected override void OnEnter(object data)
    {
        this.ShowMask(true);
        confirmDialoge = CreateScreen("confirmDialoge");
        if(confirmDialogeData == null || !confirmDialogeData.locked)
        {
            confirmDialogeData = data as ConfirmDialogeData;
        }

        // From here on, confirmDialogeData must be non-null, because its fields are read directly.
        SetConfirmDialogeData(confirmDialoge, confirmDialogeData);
        okPanel = confirmDialoge.GetUINode("ButtonOKPanel");
        cancelPanel = confirmDialoge.GetUINode("ButtonCancelPanel");

        // With both buttons, OK sits left at (0.25, 0.7) and Cancel right at (0.75, 0.7). A lone
        // OK is centred at (0.5, 0.75). Other flags keep the positions authored in the screen.
        if(confirmDialogeData.buttonFlag == ConfirmDialogeData.ButtonFlag.Both)
        {
            var vec2 = new Vector2(0.25f, 0.7f);
            okPanel.unifiedPosition = vec2;
            vec2.x = 0.75f;
            cancelPanel.unifiedPosition = vec2;
        }
        else if(confirmDialogeData.buttonFlag == ConfirmDialogeData.ButtonFlag.OK)
        {
            var vec2 = new Vector2(0.5f, 0.75f);
            okPanel.unifiedPosition = vec2;
        }

        UINode node = confirmDialoge.GetUINode("ButtonCancel");
        if(node)
        {
            UIEventListener listener = UIEventListener.Get(node.gameObject);
            listener.onClick = OnCancel;
        }

        node = confirmDialoge.GetUINode("ButtonOK");
        if(node)
        {
            UIEventListener listener = UIEventListener.Get( node.gameObject );
            listener.onClick = OnOK;

            // This assumes an "ok_value" label exists whenever ButtonOK exists.
            UILabel label = confirmDialoge.GetUINode("ok_value") as UILabel;
            var desc = StringUtil.GetString("confirmDialog.ok");
            label.SetData(desc);
        }
           
        node = confirmDialoge.GetUINode("BuyOrUseBtn");
        if(node)
        {
            UIEventListener listener = UIEventListener.Get( node.gameObject );
            listener.onClick = OnBuy;
        }

        PushScreen( confirmDialoge, UIGroup.Dialog );
        // Emitting false lowers the connecting count in GameStateConnecting, which can clear the
        // loading screen.
        FC.Facade.Instance.emitter.Emit<bool>("OnConnecting", false);
        // Registration runs after the panels were shown or hidden, because it only registers
        // buttons that are active in the hierarchy.
        RegisterResponseButton();
    }

    protected override void OnLeave()
    {
        // This must run before confirmDialoge is cleared, because the method returns early when
        // the screen is null.
        UnRegisterResponseButton();
        confirmDialoge = null;
        ClearScreensCreated();
    }

	private void OnCancel( GameObject obj )
	{
		// The state is popped before the callback runs. With no data it always pops and calls
		// nothing.
		if(confirmDialogeData == null || confirmDialogeData.ShouldPop(ConfirmDialogeData.ButtonFlag.Cancel))
		{
			PopState();
		}
		if(confirmDialogeData != null && confirmDialogeData.confirmCallBack != null)
		{
			confirmDialogeData.confirmCallBack(false);
		}
	}
	
	private void OnOK( GameObject obj )
	{
		if(confirmDialogeData == null || confirmDialogeData.ShouldPop(ConfirmDialogeData.ButtonFlag.OK))
		{
			PopState();
		}
		if(confirmDialogeData != null && confirmDialogeData.confirmCallBack != null)
		{
			confirmDialogeData.confirmCallBack(true);
		}
	}

    private void OnBuy( GameObject obj )
    {
        if(confirmDialogeData == null || confirmDialogeData.ShouldPop(ConfirmDialogeData.ButtonFlag.Buy))
        {
            PopState();
        }
        // Buy reports true to the callback, the same as OK.
        if(confirmDialogeData != null && confirmDialogeData.confirmCallBack != null)
        {
            confirmDialogeData.confirmCallBack(true);    
        }    
    }	
	/////////////
	// function
	////////////
	void SetConfirmDialogeData(FC.UI.UIScreen screen,ConfirmDialogeData data)
	{
		UILabel desc = screen.GetUINode("ConfirmDialoge_Desc") as UILabel;
		desc.SetData(data.description);
		
		FC.Debug.Log("................ :" + data.description);
		
		bool showCancel  = true;
		bool showOk      = true;
		bool showBuy    = false;
	    // None hides OK and Cancel. OK hides Cancel. Cancel hides OK. Buy shows Buy and Cancel.
	    // Both, and any other flag, show OK and Cancel.
	    switch(data.buttonFlag)

		{
    		case ConfirmDialogeData.ButtonFlag.None:    
    			showCancel = false;
    			showOk     = false;

    		break;
    		case ConfirmDialogeData.ButtonFlag.OK:
    			showCancel = false;
    		break;
    		case ConfirmDialogeData.ButtonFlag.Cancel:
				showOk     = false;
			break;
            case ConfirmDialogeData.ButtonFlag.Buy:
                showBuy    = true;
                showCancel = true;
                showOk     = false;
                break;
    		default:
    		break;
		}
		screen.GetUINode("ButtonOKPanel").gameObject.SetActive( showOk );
		screen.GetUINode("ButtonCancelPanel").gameObject.SetActive( showCancel );
        screen.GetUINode("ButtonBuyPanel").gameObject.SetActive(showBuy);

        if(showBuy)
        {
            // The price is written only when the Buy panel is visible.
            screen.GetUINode("ItemPrice").SetData(  data.prices.ToString()  );
        }
	}
    /// <summary>
    /// Refreshes the text and panel visibility only. The stored confirmDialogeData, and therefore
    /// the callback, stays the one from entry, and button positions and Escape registrations are
    /// not redone. The call is ignored when no dialog screen is open.
    /// </summary>
    public void OnUpdateContent( ConfirmDialogeData data )
    {
        FC.Debug.Log("................ :" + data.description);
        if(confirmDialoge != null)
        {
            SetConfirmDialogeData(confirmDialoge, data);
        }
    }

    private void ShowMask(bool show)
    {
        if(show)
        {
            backMaskScreen = this.CreateScreen("ScreenMask");
            this.PushScreen(backMaskScreen, UIGroup.Dialog);
        } 
        else
        {
            // Removes the mask by its screen name from the Dialog group.
            this.RemoveScreen("ScreenMask", UIGroup.Dialog);
        }
    }

    private void UnRegisterResponseButton()
    {
        if(confirmDialoge == null)
        {
            return;
        }

        UINode okButton = this.confirmDialoge.GetUINode("ButtonOK"); 
        UINode cancelButton = this.confirmDialoge.GetUINode("ButtonCancel"); 

        // Uses the same active-in-hierarchy test as registration, so the same buttons are
        // unregistered.
        if(okButton != null && okButton.gameObject.activeInHierarchy)
        {
            EscapeResponseManager.UnRegisterResponse( okButton.gameObject );
        }

        if(cancelButton != null && cancelButton.gameObject.activeInHierarchy)
        {
            EscapeResponseManager.UnRegisterResponse( cancelButton.gameObject );
        }
    }

    private void RegisterResponseButton()
    {
        if(confirmDialoge == null)
        {
            return;
        }

        UINode okButton = this.confirmDialoge.GetUINode("ButtonOK"); 
        UINode cancelButton = this.confirmDialoge.GetUINode("ButtonCancel"); 

        if(okButton != null && okButton.gameObject.activeInHierarchy)
        {
            EscapeResponseManager.RegisterResponse( okButton.gameObject, "OnClick" );
        }

        if(cancelButton != null && cancelButton.gameObject.activeInHierarchy)
        {
            // Cancel gets priority 1 against OK's 0, so with both visible, Escape clicks Cancel
            // through its OnClick.
            EscapeResponseManager.RegisterResponse( cancelButton.gameObject, "OnClick" , 1);
        }
    }
}
