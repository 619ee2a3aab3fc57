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
        Node<Texture2D> n = new Node<Texture2D>();
        yield return Coroutines.Run(CoreOTA.GetInstance("default").Load<Texture2D>(path, string.Empty, n));
        if (null != n.data)
            node.SetData(n.data);
    }
}
