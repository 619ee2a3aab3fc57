/*
 * Downloads the bundle at path through the default OTA instance when it is not present, loads it
 * as a texture and sets it on node. A null node or a failed load leaves node unchanged.
 */
using System.Collections;
using FC;
using FC.DownLoad;
using FC.UI;
using UnityEngine;

public partial class GameStateMiniGame
{
    public static IEnumerator SetImage(string path, UINode node)
    {
        if (null == node)
            yield break;
        CoreOTA ota = CoreOTA.GetInstance("default");
        if (!ota.ExistBundle(path, string.Empty))
            yield return Coroutines.Run(ota.DownLoadOTA(path, string.Empty));
        Node<Texture2D> n = new Node<Texture2D>();
        yield return Coroutines.Run(ota.Load<Texture2D>(path, string.Empty, n));
        if (null != n.data)
            node.SetData(n.data);
    }
}
