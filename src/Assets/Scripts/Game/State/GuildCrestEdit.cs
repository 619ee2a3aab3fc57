/*
 * Lets the player edit a guild crest's shape, style, emblem, base color and primary color, with a
 * live preview, and sends the result to the server. OnEnter takes the GuildVO it is passed and
 * copies the guild's current crest into curSetting. It then registers five data stores, fills
 * local lists from GDSUtil.gdsVO and binds each list to a scroll grid. The selection callbacks
 * update curSetting and the preview sprites. Save, and Close while bFirstTimeEditCrest is set,
 * send an "editCrest" request with the five IDs, and a later "getGuild" net event decides which
 * state comes next.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using FC.DS;
using FC.Net;
using FC.State;
using FC.UI;
using Newtonsoft.Json;
using FC;

class GameStateGuildEditCrest : FC.State.GameState
{
    /// <summary>
    /// Static, so the value is shared by every instance and persists across entries to this state.
    /// While it is true, Close sends the current crest as an editCrest request instead of popping
    /// the state.
    /// </summary>
    public static bool bFirstTimeEditCrest = true;

    /// <summary>
    /// Each list has its own data store under one of these names. RegisterDataStores creates them
    /// and UnRegisterDataStores deletes them, so both must use the same five names.
    /// </summary>
    private const string DS_Name_CrestShapes = "DSNameCrestShapes";
    private const string DS_Name_CrestStyles = "DSNameCrestStyles";
    private const string DS_Name_CrestEmblems = "DSNameCrestEmblems";
    private const string DS_Name_Base_CrestColors = "DSNameBaseCrestColors";
    private const string DS_Name_Primary_CrestColor = "DSNamePrimaryCrestColors";

    /// <summary>
    /// Records which color panel is open. NULL means neither is open, and the click handlers keep
    /// at most one panel active.
    /// </summary>
    private enum ColorEditStatus
    {
        NULL,
        BASE,
        PRIMARY,
    }

    /// <summary>
    /// Starts as NULL, the enum's zero value, until a color edit button is clicked.
    /// </summary>
    private ColorEditStatus curColorEditStatus;

    /// <summary>
    /// The guild passed to OnEnter. It is the source of the initial crest IDs.
    /// </summary>
    GuildVO guildData;

    /// <summary>
    /// Rebuilt from game data by SetUIContent. Each list's inner list object is handed to its data
    /// store, so clearing it empties what the store holds.
    /// </summary>
    CrestShapeList shapeList;
    CrestStyleList styleList;
    CrestEmblemList emblemList;
    /// <summary>
    /// bColorList holds the colors with CrestColorType 0, and pColorList (below) holds those with
    /// type 1.
    /// </summary>
    CrestColorList bColorList;

    CrestColorList pColorList;

    /// <summary>
    /// Looked up by GetUIElement. They must be set before SetUIContent links them to the data
    /// stores.
    /// </summary>
    FC.UI.UIScrollGrid ui_shapeList;
    FC.UI.UIScrollGrid ui_styleList;
    FC.UI.UIScrollGrid ui_emblemList;
    FC.UI.UIScrollGrid ui_baseColorList;
    FC.UI.UIScrollGrid ui_primaryColorList;

    /// <summary>
    /// The crest being edited. It starts from the guild's saved values and the select callbacks
    /// change it, but nothing reaches the server until an editCrest request is sent.
    /// </summary>
    CrestSetting curSetting;

    public const string StateName = "GuildEditCrest";

    public override string id
    {
        get {
            return StateName;
        }
    }

    /// <summary>
    /// Initialize the specified game state, if needed.
    /// </summary>
    public override void Initialize()
    {

    }

    public override void Dispose()
    {
        base.Dispose();
    }

    /// <summary>
    /// Occurs when [enter].
    /// </summary>
    protected override void OnEnter(object data)
    {
        // The as cast yields null when the data is not a GuildVO, so a wrong type also hits the
        // guard below.
        guildData = data as GuildVO;

        if (guildData == null || guildData.guildInfo == null )
        {
            FC.Debug.LogWarning("The guildData is null! Cann't enter GuildEditCrest!");
            PopState();
            return;
        }

        // The data stores must exist before SetUIContent writes lists into them.
        RegisterDataStores();

        shapeList = new CrestShapeList();
        styleList = new CrestStyleList();
        emblemList = new CrestEmblemList();
        bColorList = new CrestColorList();

        pColorList = new CrestColorList();

        // Seeding from the guild's saved crest means the preview starts on the current crest, and
        // saving without changes resends the same IDs.
        curSetting = new CrestSetting();
        curSetting.crestShapeID = guildData.guildInfo.crestShapeId;
        curSetting.crestStyleID = guildData.guildInfo.crestStyleId;
        curSetting.crestEmblemID = guildData.guildInfo.crestEmblem;

        curSetting.crestBaseColorID = guildData.guildInfo.crestBaseColor;
        curSetting.crestPrimaryColorID = guildData.guildInfo.crestPrimaryColor;

        // The order matters here: GetUIElement needs the created screen, and SetUIContent needs
        // both the UI nodes and the lists built above.
        var uiScreen = CreateScreen(GameStateGuildEditCrest.StateName);

        GetUIElement(uiScreen);

        var btn = uiScreen.GetUINode("SaveBtn");
        UIEventListener listener = UIEventListener.Get(btn.gameObject);
        listener.onClick = OnClickSaveBtn;

        btn = uiScreen.GetUINode("CloseBtn");
        listener = UIEventListener.Get(btn.gameObject);
        listener.onClick = OnClickCloseBtn;

        btn = uiScreen.GetUINode("BaseColorEdit");
        UIEventListener.Get(btn.gameObject).onClick = onClickBaseColorEdit;

        btn = uiScreen.GetUINode("PrimaryColorEdit");
        UIEventListener.Get(btn.gameObject).onClick = onClickPrimaryColorEdit;

        SetUIContent();
        setMenu();
        PushScreen(uiScreen);

    }

    /// <summary>
    /// Occurs when [leave].
    /// </summary>
    protected override void OnLeave()
    {
        // shapeList is still null when OnEnter returned early, because the lists are created after
        // the guard. This one check stands in for all five lists, which are created together.
        if (shapeList != null)
            ClearAllList();

        base.PopScreen();

        // The stores are deleted only after the screen is popped.
        UnRegisterDataStores();
    }

    /// <summary>
    /// Handles only "getGuild" and returns false in every case, including unhandled ids.
    /// </summary>
    public override bool OnNetEvent(string id, JToken data)
    {
        switch (id)
        {
            case ("getGuild"):
                // A response that arrives while this screen is not shown is ignored.
                if (!isShow)
                {
                    return false;
                }
                GuildVO res = JSON.ParseObject<GuildVO>(data.ToString());
                if (res != null)
                {
                    // Status 0 goes to the "chrome" state. Any other status pops this state and
                    // opens GuildMain with the response, which carries the updated guild.
                    if (res.status == 0)
                    {
                        GameState.GotoState("chrome");
                    }
                    else
                    {
                        PopState();
                        GameState.GotoState("GuildMain", res);
                    }
                }
                return false;
        }

        return false;
    }

    /// <summary>
    /// Disables the "menu" state while the crest editor is open.
    /// </summary>
    private void setMenu()
    {
        GameState.DisableState("menu");
    }

    UIScreen backMaskScreen = null;

    /// <summary>
    /// true pushes a new "ScreenMask" screen, and false removes it by that name.
    /// </summary>
    private void ShowMask(bool show)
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

    /// <summary>
    /// Creates one data store per list, typed by its list class. The base and primary color stores
    /// share CrestColorList.
    /// </summary>
    void RegisterDataStores()
    {
        //CrestShape
        CreateDataStoreClass<CrestShapeList>(DS_Name_CrestShapes);

        //CrestStyle
        CreateDataStoreClass<CrestStyleList>(DS_Name_CrestStyles);

        //CrestEmblem
        CreateDataStoreClass<CrestEmblemList>(DS_Name_CrestEmblems);

        //CrestColor
        CreateDataStoreClass<CrestColorList>(DS_Name_Base_CrestColors);
        CreateDataStoreClass<CrestColorList>(DS_Name_Primary_CrestColor);
    }

    void UnRegisterDataStores()
    {
        DeleteDataStore(DS_Name_CrestShapes);
        DeleteDataStore(DS_Name_CrestStyles);
        DeleteDataStore(DS_Name_CrestEmblems);
        DeleteDataStore(DS_Name_Base_CrestColors);
        DeleteDataStore(DS_Name_Primary_CrestColor);
    }

    /// <summary>
    /// While the first-time flag is set, Close behaves like Save, sending the IDs even when none
    /// changed. Otherwise it just pops the state.
    /// </summary>
    private void OnClickCloseBtn(GameObject obj)
    {
        if (bFirstTimeEditCrest)
        {
            var req = GameState.GetRequest("editCrest");
            if (req != null && curSetting != null)
            {
                req.AddData("crestShapeId", curSetting.crestShapeID.ToString());
                req.AddData("crestStyleId", curSetting.crestStyleID.ToString());
                req.AddData("crestBaseColor", curSetting.crestBaseColorID.ToString());
                req.AddData("crestPrimaryColor", curSetting.crestPrimaryColorID.ToString());
                req.AddData("crestEmblem", curSetting.crestEmblemID.ToString());

                GameState.SendRequest(req);
            }
        }
        else
        {
            PopState();
        }
    }

    /// <summary>
    /// Sends the five IDs as strings. Leaving the screen is left to the "getGuild" handling in
    /// OnNetEvent.
    /// </summary>
    private void OnClickSaveBtn(GameObject obj)
    {
        if (curSetting == null)
        {
            return;
        }
        var req = GameState.GetRequest("editCrest");
        if (req != null)
        {
            req.AddData("crestShapeId", curSetting.crestShapeID.ToString());
            req.AddData("crestStyleId", curSetting.crestStyleID.ToString());
            req.AddData("crestBaseColor", curSetting.crestBaseColorID.ToString());
            req.AddData("crestPrimaryColor", curSetting.crestPrimaryColorID.ToString());
            req.AddData("crestEmblem", curSetting.crestEmblemID.ToString());
            GameState.SendRequest(req);
        }   
    }

    /// <summary>
    /// All five lists must be non-null. SetUIContent and OnLeave call this, and OnLeave checks
    /// first.
    /// </summary>
    private void ClearAllList()
    {
        shapeList.list.Clear();
        styleList.list.Clear();
        emblemList.list.Clear();
        bColorList.list.Clear();
        pColorList.list.Clear();
    }

    /// <summary>
    /// The preview is a nested reference: CrestPreview contains cp_shape, cp_style and cp_emblem,
    /// and each holds a sprite atlas. When root is null, every field stays unset.
    /// </summary>
    private void GetUIElement( UIScreen root )
    {
        if (root != null)
        {
            ui_shapeList = root.GetUINode("ShapeList") as FC.UI.UIScrollGrid;
            ui_styleList = root.GetUINode("StyleList") as FC.UI.UIScrollGrid;
            ui_emblemList = root.GetUINode("EmblemList") as FC.UI.UIScrollGrid;
            ui_baseColorList = root.GetUINode("baseColorList") as FC.UI.UIScrollGrid;
            ui_primaryColorList = root.GetUINode("primaryColorList") as FC.UI.UIScrollGrid;
            baseColorPanel = root.GetUINode("ColorSelectPanel_b");
            primaryColorPanel = root.GetUINode("ColorSelectPanel_p");
            baseColEditIcon = root.GetUINode("baseColorIcon");
            primaryColEditIcon = root.GetUINode("primaryColorIcon");
            //preview
            FC.UI.UIReference crestPreview = root.GetUINode("CrestPreview") as UIReference;
            FC.UI.UIReference previewShape = crestPreview.refObject.GetUINode("cp_shape") as UIReference;
            FC.UI.UIReference previewStyle = crestPreview.refObject.GetUINode("cp_style") as UIReference;
            FC.UI.UIReference previewEmblem = crestPreview.refObject.GetUINode("cp_emblem") as UIReference;
            crestPreviewShape = previewShape.GetUINode("shapeAtlas") as UISpriteAtlas;
            crestPreviewStyle = previewStyle.GetUINode("styleAtlas") as UISpriteAtlas;
            crestPreviewEmblem = previewEmblem.GetUINode("emblemAtlas") as UISpriteAtlas;
        }
    }

    FC.UI.UINode baseColorPanel;
    FC.UI.UINode primaryColorPanel;

    FC.UI.UINode baseColEditIcon;
    FC.UI.UINode primaryColEditIcon;

    /// <summary>
    /// Clearing first keeps a repeated call from duplicating entries. Each section copies game data
    /// into a list, stores it under "list", links the grid to that store and registers the grid's
    /// selection action.
    /// </summary>
    private void SetUIContent()
    {

        ClearAllList();

        foreach (var i in GDSUtil.gdsVO.CrestShape)
        {
            shapeList.list.Add(i);
        }
        var ds = FC.State.GameState.GetDataStore(DS_Name_CrestShapes);
        ds.SetValue("list", shapeList.list);

        FC.UI.UICustomListLink link = FC.UI.UICustomListLink.Link<CrestShapeDataLink>(ui_shapeList, DS_Name_CrestShapes, "list");
        link.actions.On<int>("SelectCrestShape", OnSelectShape);

        foreach (var i in GDSUtil.gdsVO.CrestStyle)
        {
            styleList.list.Add(i);
        }
        ds = FC.State.GameState.GetDataStore(DS_Name_CrestStyles);
        ds.SetValue("list", styleList.list);

        link = FC.UI.UICustomListLink.Link<CrestStyleDataLink>(ui_styleList, DS_Name_CrestStyles, "list");
        link.actions.On<int>("SelectCrestStyle", OnSelectStyle);

        foreach (var i in GDSUtil.gdsVO.CrestEmblem)
        {
            emblemList.list.Add(i);
        }
        ds = FC.State.GameState.GetDataStore(DS_Name_CrestEmblems);
        ds.SetValue("list", emblemList.list);

        link = FC.UI.UICustomListLink.Link<CrestEmblemDataLink>(ui_emblemList, DS_Name_CrestEmblems, "list");
        link.actions.On<int>("SelectCrestEmblem", OnSelectEmblem);

        // Colors are split by type: type 0 goes to the base list and type 1 to the primary list.
        // Any other type, for example 2, goes into neither list.
        foreach (var i in GDSUtil.gdsVO.CrestColor)
        {
            if (i.CrestColorType == 0)
            {
                bColorList.list.Add(i);
            }
            else if (i.CrestColorType == 1)
            {
                pColorList.list.Add(i);
            }
        }

        ds = FC.State.GameState.GetDataStore(DS_Name_Base_CrestColors);
        ds.SetValue("list", bColorList.list);

        ds = FC.State.GameState.GetDataStore(DS_Name_Primary_CrestColor);
        ds.SetValue("list", pColorList.list);


        // Both color grids raise the same action name, so each link routes it to its own handler.
        link = FC.UI.UICustomListLink.Link<CrestColorDataLink>(ui_baseColorList, DS_Name_Base_CrestColors, "list");
        link.actions.On<int,Color>("SelectCrestColor", OnSelectBaseColor);

        link = FC.UI.UICustomListLink.Link<CrestColorDataLink>(ui_primaryColorList, DS_Name_Primary_CrestColor, "list");
        link.actions.On<int, Color>("SelectCrestColor", OnSelectPrimaryColor);

        // Sprite names are the IDs as text, so shape ID 3 shows the sprite "3".
        crestPreviewShape.spriteName = curSetting.crestShapeID.ToString();
        crestPreviewStyle.spriteName = curSetting.crestStyleID.ToString();
        crestPreviewEmblem.spriteName = curSetting.crestEmblemID.ToString();

        // The base color tints the style sprite and the primary color tints the emblem. The
        // edit-button icons copy those tints so they match the preview.
        crestPreviewStyle.color = GuildCrestUtil.GetColorByCrestID(curSetting.crestBaseColorID);
        crestPreviewEmblem.color = GuildCrestUtil.GetColorByCrestID(curSetting.crestPrimaryColorID);

        baseColEditIcon.color = crestPreviewStyle.color;
        primaryColEditIcon.color = crestPreviewEmblem.color;
    }

    UISpriteAtlas crestPreviewShape;
    UISpriteAtlas crestPreviewStyle;
    UISpriteAtlas crestPreviewEmblem;

    /// <summary>
    /// Stores the chosen shape ID and updates the preview sprite to match. It returns without
    /// change if setup has not produced curSetting or the preview sprite.
    /// </summary>
    public void OnSelectShape(int id)
    {
        if (curSetting == null || crestPreviewShape == null)
        {
            return;
        }
        curSetting.crestShapeID = id;
        crestPreviewShape.spriteName = id.ToString();
    }

    /// <summary>
    /// Same pattern as OnSelectShape, for the style sprite.
    /// </summary>
    public void OnSelectStyle( int id )
    {
        if (curSetting == null || crestPreviewStyle == null)
        {
            return;
        }
        curSetting.crestStyleID = id;
        crestPreviewStyle.spriteName = id.ToString();
        
    }

    /// <summary>
    /// Same pattern as OnSelectShape, for the emblem sprite.
    /// </summary>
    public void OnSelectEmblem( int id )
    {
        if (curSetting == null || crestPreviewEmblem == null)
        {
            return;
        }
        curSetting.crestEmblemID = id;
        crestPreviewEmblem.spriteName = id.ToString();
    }

    /// <summary>
    /// The color ID is saved for the request, and the Color supplied by the grid link tints the
    /// style preview and the base icon.
    /// </summary>
    public void OnSelectBaseColor(int id , Color color )
    {
        if (curSetting == null)
        {
            return;
        }
        curSetting.crestBaseColorID = id;
        crestPreviewStyle.color = color;
        baseColEditIcon.color = color;
    }

    /// <summary>
    /// Mirrors OnSelectBaseColor, tinting the emblem preview and the primary icon.
    /// </summary>
    public void OnSelectPrimaryColor( int id , Color color )
    {
        if (curSetting == null)
        {
            return;
        }
        curSetting.crestPrimaryColorID = id;
        crestPreviewEmblem.color = color;
        primaryColEditIcon.color = color;
    }

    /// <summary>
    /// A three-way toggle. From NULL it opens the base panel, from BASE it closes that panel, and
    /// from PRIMARY it swaps the primary panel for the base one.
    /// </summary>
    private void onClickBaseColorEdit(GameObject obj)
    {
        if (curColorEditStatus == ColorEditStatus.NULL)
        {
            baseColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.BASE;
        }
        else if (curColorEditStatus == ColorEditStatus.BASE)
        {
            baseColorPanel.gameObject.SetActive(false);
            curColorEditStatus = ColorEditStatus.NULL;
        }
        else if (curColorEditStatus == ColorEditStatus.PRIMARY)
        {
            primaryColorPanel.gameObject.SetActive(false);
            baseColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.BASE;
        }
    }

    /// <summary>
    /// Mirrors onClickBaseColorEdit with the two panels' roles reversed.
    /// </summary>
    private void onClickPrimaryColorEdit(GameObject obj)
    {
        if (curColorEditStatus == ColorEditStatus.NULL)
        {
            primaryColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.PRIMARY;
        }
        else if (curColorEditStatus == ColorEditStatus.PRIMARY)
        {
            primaryColorPanel.gameObject.SetActive(false);
            curColorEditStatus = ColorEditStatus.NULL;
        }
        else if (curColorEditStatus == ColorEditStatus.BASE)
        {
            baseColorPanel.gameObject.SetActive(false);
            primaryColorPanel.gameObject.SetActive(true);
            curColorEditStatus = ColorEditStatus.PRIMARY;
        }
    }
}
