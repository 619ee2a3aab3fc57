/*
 * Plain data classes describe a configuration as a list of stages, each holding a list of steps; a
 * step can reference drag endpoints, a preparation object and a post-step object, alongside flags,
 * strings and layout values. No methods exist here, so all behaviour lies in code that reads these
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class FTEConfig
{
    /// <summary>
    /// Starts as an empty list, so iteration needs no null check.
    /// </summary>
    public List<FTEStage> stages = new List<FTEStage>();
}

public class FTEStage
{
    public int id;
    public bool done;
    public List<FTEStep> steps = new List<FTEStep>();
}

public class FTEDrag
{
    public string dragFrom;
    public string dragTarget;
}

public class FTEPrevStep
{
    public string requestID;
    public string gotoState;
    public bool battleFTE;
}

public class FTEPostStep
{
    public string gotoState;
    public string pushState;
    /// <summary>
    /// Typed as object, so consumers must cast it themselves.
    /// </summary>
    public object param;
    public bool clearState;
    public string postEvent;
}

public class FTEStep
{
    public int id;
    public bool active;
    public bool done;
    public string triggerState;
    public string triggerEvent;
    public string finishEvent;
    public bool autoFinish;
    /// <summary>
    /// Left null unless assigned, like prepare and postStep, so readers must check before use.
    /// </summary>
    public FTEDrag drag;
    public List<string> highLightList = new List<string>();
    public bool needServer;
    public bool stepCommit;
    public bool canContinue;
    /// <summary>
    /// Unlike the other bools, this and showMask default to true.
    /// </summary>
    public bool isDragList = true;
    public bool showMask = true;
    public bool showGiftCard;
    public string highLight;
    public int highLightParent;

    /// <summary>
    /// Defaults to -1 rather than zero.
    /// </summary>
    public int arrowPos = -1;
    public Vector2 sizeOffset = Vector2.zero;
    public Vector4 guidePos = new Vector4(0.0f, 0.0f, 0.15f, 0.65f);

    public string guideMsg;

    public FTEPrevStep prepare;
    public FTEPostStep postStep;

    public bool disableCellInParty;
}
