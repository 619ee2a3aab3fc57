/*
 * Shows a guild invite dialog over a mask. The player types a name, and the send button posts an
 * invite request with it. The invite reply then writes a fixed text into the name label. Entering
 * pushes the mask and then the dialog; leaving pops the dialog and removes the mask by name, so
 * the two are added and removed as a pair.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json;
using FC;

class GameStateGuildInvite : FC.State.GameState
{
    public const string StateName = "GuildInvite";

    public override string id
    {
        get { return StateName; }
    }

    public override bool HidePrevious { get { return false; } }

    public override void Initialize()
    {

    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Both are filled in OnEnter; nameInput comes from the UIInput component on the NameBg node.
    /// </summary>
    UIInput nameInput;
    UILabel nameValue;

    UIScreen backMaskScreen = null;

    protected override void OnEnter(object data)
    {
        FC.UI.UIScreen uiScreen = CreateScreen(GameStateGuildInvite.StateName);
        // NameBg, CloseBtn and SendBtn are used without null checks, so the layout must provide
        // them.
        GameObject go = uiScreen.GetUINode("NameBg").gameObject;
        nameInput = go.GetComponent<UIInput>();
        nameValue = uiScreen.GetUINode("NameValue") as UILabel;
        var closeBtn = uiScreen.GetUINode("CloseBtn");
        UIEventListener.Get(closeBtn.gameObject).onClick = onClickCloseBtn;

        var sendBtn = uiScreen.GetUINode("SendBtn");
        UIEventListener.Get(sendBtn.gameObject).onClick = onClickSendBtn;

        // The mask is pushed before the dialog.
        ShowMask(true);
        PushScreen(uiScreen);
    }

    protected override void OnLeave()
    {
        base.PopScreen();

        ShowMask(false);
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case "invite":
                // Reports the event as handled even when the label is absent.
                if (nameValue != null)
                {
                    nameValue.SetData("robin....");
                }

                return true;
        }

        return false;
    }

    void ShowMask(bool show)
    {
        if (show)
        {
            backMaskScreen = CreateScreen("ScreenMask");
            PushScreen(backMaskScreen);
        }
        else
        {
            RemoveScreen("ScreenMask");
        }
    }

    void onClickCloseBtn(GameObject obj)
    {
        PopState();
    }

    void onClickSendBtn(GameObject obj)
    {
        var req = GameState.GetRequest("invite");
        // Without a request or an input field the click does nothing; otherwise the text is sent
        // as entered, even when empty.
        if (req != null && nameInput != null)
        {
            req.AddData("name", nameInput.value);
            GameState.SendRequest(req);
        }
    }
}
