/*
 * Drives one selectable box in a mini game and the reward card behind it. Init binds the card to
 * its reward entry and loads the box prefab, which then wires the click handler and an animation
 * event. A click asks for a payout request or starts play for this box. PlayBoxEffect animates the
 * box, its animation event reveals the card via ShowCard, and the card's end notifies the parent
 * link.
 */
using FC;
using FC.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MiniGameOpt
{
    UITweenRotation m_tweenRota;
    UITweenScale m_tweenScale;
    UIReference m_rewardNode;
    UINode m_aniNode;

    int m_nIndex;
    MiniGameOptionDataLink m_ParentLink;
    Animator m_animator;
    Animator m_cardAnimator;

    /// <summary>
    /// Fired by the box animation's event, so the card reveal follows the box animation.
    /// </summary>
    private void ShowCard() {
        m_rewardNode.refObject.gameObject.SetActive(true);
        Coroutines.Run(PlayAni(m_cardAnimator, "showcard", () => {
            if (null != m_ParentLink) {
                m_ParentLink.ShowCardOver();
            }
        }));
    }

    /// <summary>
    /// The animator, click handler and event trigger exist only after the prefab load callback
    /// runs.
    /// </summary>
    public void Init(UINode parent,int nIndex,MiniGameOptionDataLink link) {        
        m_ParentLink = link;
        m_nIndex = nIndex;

        m_rewardNode = parent.GetUINode("rewardref") as UIReference;
        m_rewardNode.refObject.gameObject.SetActive(false);
        m_cardAnimator = m_rewardNode.GetComponent<Animator>();
        // Index 2, for example, binds the card to store entry reward[2].
        CommonItemDataLink.Link(m_rewardNode.refObject,
            GameStateMiniGame.MiniGameDataStore,
            "reward[" + m_nIndex + "]", false);
        m_aniNode = parent.GetUINode("ID_Ani");
        m_tweenRota = m_aniNode.gameObject.GetComponent<UITweenRotation>();
        GameStateMiniGame.LoadPerfab("ArtOTA/MiniGame/miniGameBox_" + GameStateMiniGame.miniGameID, m_aniNode,()=>
        {
            UINode opt = m_aniNode.GetUINode("playAni");
            m_animator = opt.GetComponent<Animator>();
            UIEventListener listener = UIEventListener.Get(m_aniNode.gameObject);
            listener.onClick = this.OnClickBox;

            AniEventTrigger aniEvtTrigger = opt.GetComponent<AniEventTrigger>();
            aniEvtTrigger.SetTrigger(ShowCard);
        });
    }

    void OnClickBox(GameObject obj)
    {
        if (GameStateMiniGame.miniGameVO == null)
            return;
        if (GameStateMiniGame.miniGameVO.status != 0)//已经翻牌了
            return;
        //如果是Gems不够 跳转到Web
        if (GameStateMiniGame.IsOpenGems) {
            FC.Net.Request req = FC.Net.NetEventsFactory.CreateRequest("payouts");
            FC.Facade.Instance.apiEndPoint.Service(req, null);
        } else {
            GameStateMiniGame state = Facade.Instance.stateManager.GetState(GameStateMiniGame.StateName) as GameStateMiniGame;
            // PlayMiniGame takes a 1-based option, so the box at index 0 sends 1.
            state.PlayMiniGame(m_nIndex + 1);
        }           
    }

    public void PlayShake()
    {
        m_tweenRota.ResetToBeginning();
        m_tweenRota.PlayForward();
    }
    public void Reset() {
        m_rewardNode.refObject.gameObject.SetActive(false);
        m_aniNode.gameObject.SetActive(true);
        // Rebind clears earlier state, and playing at speed 0 holds the first frame.
        m_animator.Rebind();
        m_animator.Play("minigame_ani");
        m_animator.speed = 0;//鼠标移过去单独播放
    }
    public void PlayBoxEffect(System.Action ac) {
        // Rebinding here shows the reward data current now, not what Init bound.
        CommonItemDataLink.Link(m_rewardNode.refObject,
                GameStateMiniGame.MiniGameDataStore,
                "reward[" + m_nIndex + "]", false);
        Coroutines.Run(PlayAni(m_animator, "minigame_ani",ac));
    }

    /// <summary>
    /// Restarts the clip at time 0. The one-frame wait lets the animator enter the new state. The
    /// callback then runs once normalized time on layer 0 exceeds 1, so 0.98 waits and 1.02 fires.
    /// </summary>
    IEnumerator PlayAni(Animator ani, string name,System.Action ac) {
        if (null == ani)
            yield break;
        ani.Rebind();
        ani.speed = 1;
        ani.Play(name, 0, 0f);
        yield return null;
        while (true) {
            if (null == ani)
                yield break;
            if (ani.GetCurrentAnimatorStateInfo(0).normalizedTime <= 1.0f) {
                yield return null;
            } else {
                if (null != ac) {
                    ac();
                }
                break;
            }
        }
    }
}
