/*
 * Runs the guild shop as a game state: entering pushes its screen and turns on the sidebar menu
 * and background, returning from another state sets them again, and leaving pops the screen and
 * turns the menu state off.
 */
using UnityEngine;

using FC;
using FC.UI;
using FC.State;

using Newtonsoft.Json.Linq;



internal class GameStateGuildShop : GameState
{
    // Constants
    public const string StateName = "GuildShop";
    public string DataStore_GuildShopItems = "DataStoreGuildShopItems";

    #region GameState Members

    public GameStateGuildShop() {

    }

    public override string id { get { return StateName; } }

    public override void Initialize()
    {
    }

    public override void Dispose() {
        base.Dispose();
    }

    protected override void OnEnter(object data)
    {
        RegisterDataStore();
        UIScreen screen = CreateScreen(GameStateGuildShop.StateName);   
        PushScreen(screen);
        SetMenuAndBackground();
    }

    protected override void OnLeave()
    {
        UnregisterDataStore();
        PopScreen();

        // The menu state is turned off because entering and continuing both turn it on; the
        // background state is not turned off here.
        DisableState(GameStateMenu.StateName);
    }

    public override bool OnNetEvent(string id, JToken data)
    {
        switch(id)
        {

        }

        // With no cases in the switch, every id falls through to false.
        return false;
    }

    protected override void OnContinued(string prevID)
    {
        // The sidebar is rebuilt whatever prevID is.
        SetMenuAndBackground();
    }    

    private void SetMenuAndBackground(){
        // A new menu is built on each call, with inventory and back entries and the buy-gems
        // button shown.
        GameStateMenu.MenuData menu = new GameStateMenu.MenuData();
        menu.AddMenuItem("inventory",
            "sidebar.chrome.inventory",
            "GotoInventory", null, false, false);
        menu.AddMenuItem("back", "sidebar.common.back", "GotoChrome", null, false, false);

        menu.bShowBuyGems = true;
        ActiveState(GameStateMenu.StateName, menu);

        // set background
        ActiveState(GameStateBackground.StateName, "Art/Common/background/common_bg");
    }


    #endregion

    #region Private Methods

    void RegisterDataStore()
    {

    }

    void UnregisterDataStore()
    {

    }

    #endregion
}
