/*
 * Shows AP and BP gauges on a UI node, filled from a JSON record held in a data store. Link
 * attaches or reuses one ChromeApBpDataLink on the node, sets its store ID, path and countdown
 * flag, then calls Sync. OnDataChanged finds the named child widgets by name. For each bar found,
 * it gets or adds an ABP component on that bar, passes it the widgets, and then passes it the
 * parsed numbers.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using FC;
using FC.UI;

public class ChromeApBpDataLink : UIDataLink
{

    private ABP apComponent = null;
    private ABP bpComponent = null;
    public bool showCountDown = false;
    /// <summary>
    /// If data is not a JObject, curData is null: the ABP components are still found or added and
    /// get InitUI, but InitData is skipped.
    /// </summary>
    public override void OnDataChanged(object data)
    {
        JObject curData = data as JObject;
        UINode node = this.GetComponent<UINode>();
        // Each lookup uses an as-cast, so a missing node, or one of another type, yields null;
        // only the bars decide whether work happens, and labels and timers are passed on even when
        // null.
        UILabel apLabel = node.GetUINode("ApValue") as UILabel;
        UILabel bpLabel = node.GetUINode("BpValue") as UILabel;
        UIProgressBar apbar = node.GetUINode("ApBar") as UIProgressBar;
        UIProgressBar bpbar = node.GetUINode("BpBar") as UIProgressBar;
        UITimer apcountDownNode = node.GetUINode("ApCountDownValue") as UITimer;
        UITimer bpcountDownNode = node.GetUINode("BpCountDownValue") as UITimer;

        if (apbar != null)
        {
            // Reusing an ABP already on the bar keeps repeated data changes from stacking
            // components; the field is reassigned on every call.
            apComponent = apbar.GetComponent<ABP>();
            if (apComponent == null)
            {
                apComponent = apbar.gameObject.AddComponent<ABP>();
            }
            apComponent.InitUI(apLabel, apcountDownNode, apbar, showCountDown);
            if (curData != null)
            {
                // Values come from exact key names, each parsed by Util.ParseInt with 0 as its
                // second argument; InitUI always runs before InitData.
                int ap = Util.ParseInt(curData["curAP"], 0);
                int apMax = Util.ParseInt(curData["maxAP"], 0);
                int apRestore = Util.ParseInt(curData["aptime"], 0);
                int recoverAPSpeed = Util.ParseInt(curData["recoverAPSpeed"], 0);
                apComponent.InitData(ap, apMax, apRestore, recoverAPSpeed);
            }
        }
        // Mirrors the AP block with its own keys and ABP, so either bar can be absent without
        // affecting the other.
        if (bpbar != null)
        {
            bpComponent = bpbar.GetComponent<ABP>();
            if (bpComponent == null)
            {
                bpComponent = bpbar.gameObject.AddComponent<ABP>();
            }
            bpComponent.InitUI(bpLabel, bpcountDownNode, bpbar, showCountDown);
            if (curData != null)
            {
                int bp = Util.ParseInt(curData["curBP"], 0);
                int bpMax = Util.ParseInt(curData["maxBP"], 0);
                int bpRestore = Util.ParseInt(curData["bptime"], 0);
                int recoverBPSpeed = Util.ParseInt(curData["recoverBPSpeed"], 0);
                bpComponent.InitData(bp, bpMax, bpRestore, recoverBPSpeed);
            }
        }

    }

    public static ChromeApBpDataLink Link(UINode go, string dsID, string path, bool showCountDownLabel = false)
    {
        // Get-or-add keeps one link per node, even when Link is called repeatedly.
        ChromeApBpDataLink linkComp = go.GetComponent<ChromeApBpDataLink>();
        if (linkComp == null)
        {
            linkComp = go.gameObject.AddComponent<ChromeApBpDataLink>();
        }
        linkComp.dataStoreID = dsID;
        linkComp.dataPath = path;
        // OnDataChanged reads showCountDown, so it is assigned before Sync runs.
        linkComp.showCountDown = showCountDownLabel;
        linkComp.Sync();
        
        return linkComp;
    }
}
