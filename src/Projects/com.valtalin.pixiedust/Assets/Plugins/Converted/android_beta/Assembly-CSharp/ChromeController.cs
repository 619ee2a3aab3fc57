/*
 * Builds a 3D display of three party leaders in a scene and handles taps on them. InitChrome must
 * run first: it takes the scene's camera, adds a world-3D UICamera, creates a scaled root turned
 * to face the camera, and places three figures bound to leaders[0..2]. Tapping a figure runs
 * clickFigure, which opens the party state.
 */
using System.Collections.Generic;
using UnityEngine;
using FC;
using FC.UI;
using FC.Scene;
using FC.DS;

public class ChromeController : UIDataLink
{
    SceneController scene_;
    Camera camera_;

    DataStore dataStore_;

    GameObject originRoot;
    float originRot = 90f;

    public static float timeFactor = 1f;
    public static float smoothTime = 0.3f;

    public static Vector3 Leader1_Pos = new Vector3(1.1f, 0f, 0f);
    public static Vector3 Leader2_Pos = new Vector3(0.48f, 0f, -1f);
    public static Vector3 Leader3_Pos = new Vector3(0.48f, 0f, 1f);

    /// <summary>
    /// Filled by InitChrome from the three static offsets; a second InitChrome call appends three
    /// more, while the loop reads indices 0–2.
    /// </summary>
    List<Vector3> LeaderPosList = new List<Vector3>();

    public void InitChrome(SceneController sc, DataStore ds)
    {
        scene_ = sc;
        dataStore_ = ds;
        camera_ = sc.camera;

        UICamera uic = camera_.gameObject.AddComponent<UICamera>();

        uic.eventType = UICamera.EventType.World_3D;

        originRoot = new GameObject("root");

        // LookAt followed by zeroing x keeps only the yaw toward the camera, then originRot is
        // added; a yaw of 30 becomes 120.
        originRoot.transform.LookAt(camera_.transform.position);

        var euler = originRoot.transform.localEulerAngles;
        euler.x = 0;
        euler.y = originRot + euler.y;
        originRoot.transform.localEulerAngles = euler;

        Util.Parent(scene_.gameObject, originRoot);

        Vector3 localSca = new Vector3(1.3f, 1.3f, 1.3f);
        originRoot.transform.localScale = localSca;


        LeaderPosList.Add(Leader1_Pos);
        LeaderPosList.Add(Leader2_Pos);
        LeaderPosList.Add(Leader3_Pos);
        for (int i = 0; i < 3; i++)
        {
            GameObject memberGo = new GameObject("member" + i);
            Util.Parent(originRoot, memberGo);
            memberGo.transform.localPosition = LeaderPosList[i];
            // Offsets are local to the root scaled by 1.3; i = 2 binds path "leaders[2]".
            BattleFigure.Link(memberGo, dataStore_.id, "leaders[" + i + "]", camera_, 1f, 1f, true, false, clickFigure);
        }
    }


    void clickFigure(object data)
    {
        // The party state is pushed before, and regardless of, the profile check below.
        FC.Facade.Instance.stateManager.PushState("MainParty", new GameStateBaseParty.PartyParam(DeckProxy.PartyType.QUEST));
        GameStateFTE fteState = FC.Facade.Instance.stateManager.GetState("FTE") as GameStateFTE;
        // The profile opens only outside FTE with stage 6 incomplete and a non-empty combo list;
        // data must be a DeckItemVO for baseId.
        if (!GameStateFTE.IsInFte && !fteState.IsStageComplete(6) )
        {
            var vo = data as DeckItemVO;
            List<ComboItemVO> comboItems = GDSUtil.GetComboListByCardID(vo.baseId);
            if (comboItems != null && comboItems.Count > 0)
            {
                GameStateCardProfile.ShowCardProfile(data, true);
            }
        }

    }
}
