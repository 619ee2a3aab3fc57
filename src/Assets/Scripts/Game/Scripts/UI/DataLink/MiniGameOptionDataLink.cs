/*
 * Drives the three chest options of the mini-game grid and keeps one MiniGameOpt per linked list
 * item. While the game status is 0 it shakes a random chest every few seconds, and on selection it
 * opens the chosen chest before the rest. After ItemCount calls to ShowCardOver, it resets the
 * chests and opens the confirm state in reward mode.
 */
using FC;
using FC.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameOptionDataLink : UIDataListLink
{
    int m_count;

    public const int ItemCount = 3;

    public override void Start()
    {
        // The first shake comes after 1 second, then one every 3 seconds until OnDestroy cancels
        // it.
        InvokeRepeating("RandPlayBoxAni", 1.0f, 3.0f);
    }

    void OnDestroy()
    {
        CancelInvoke("RandPlayBoxAni");
    }

    List<MiniGameOpt> m_lstOpt = new List<MiniGameOpt>();
    private void RandPlayBoxAni()
    {
        if (GameStateMiniGame.miniGameVO == null)
            return;
        if (GameStateMiniGame.miniGameVO.status != 0)
            return;
        // Random.Range with ints excludes the upper bound, so the index runs from 0 to Count - 1.
        int nRandom = UnityEngine.Random.Range(0, m_lstOpt.Count);
        if (m_lstOpt[nRandom] != null)
        {
            m_lstOpt[nRandom].PlayShake();
            SoundHelper.PlaySFX("SFX/Minigame/Chest/Move");
        }
    }

    public override void LinkListItem(FC.UI.UINode go, int index)
    {
        MiniGameOpt opt = new MiniGameOpt();
        opt.Init(go, index, this);
        m_lstOpt.Add(opt);
    }

    public static MiniGameOptionDataLink Link(UINode go)
    {
        MiniGameOptionDataLink dataLink = go.GetComponent<MiniGameOptionDataLink>();
        if (dataLink == null) {
            dataLink = go.gameObject.AddComponent<MiniGameOptionDataLink>();
        }
        // Clearing first keeps options from an earlier link out of the list when the component is
        // reused.
        dataLink.Clear();
        UIGrid grid = go as UIGrid;
        grid.SetData(ItemCount);
        return dataLink;
    }

    void Clear() {
        m_lstOpt.Clear();
        m_count = 0;
    }

    public void Reset() {
        for (int i = 0; i < m_lstOpt.Count; i++)
        {
            m_lstOpt[i].Reset();
        }
        m_count = 0;
    }

    public void ShowCardOver()
    {
        m_count++;
        // On the third finished option, resets the counter; after a delay of 500 it resets the
        // chests and pushes the confirm state with true.
        if (m_count >= ItemCount) {
            m_count = 0;
            Coroutines.SetTimeout(() =>
            {
                Reset();
                Facade.Instance.stateManager.PushState(GameStateMiniGameConfirm.StateName, true);
            }, 500);
        }
    }
    int nindex = 1;
    public void OnSelecScuess(MiniGameVO vo,int nIndex = 0)
    {
        if (vo != null)
        {
            // Position is 1-based, so position 2 opens index 1 first; the other chests open from
            // its callback.
            nindex = vo.position - 1;
        }
        else
        {
            nindex = nIndex;
        }

        SoundHelper.PlaySFX("SFX/Minigame/Chest/Open");
        m_lstOpt[nindex].PlayBoxEffect(() =>
        {
            for (int i = 0; i < m_lstOpt.Count; i++)
            {
                if (nindex == i)
                    continue;
                m_lstOpt[i].PlayBoxEffect(null);
            }
        });
    }
    
}
