/*
 * A reward's type, subtype and count, plus display fields filled on demand. Setting the values and
 * then calling fixData asks ResourcePathConfig for the icon path and localized name and
 * description. The remaining helpers test whether the reward is a particular resource, or look up
 * its card.
 */
using UnityEngine;
using FC;
using FC.Net;
using Newtonsoft.Json.Linq;

public class RewardBaseOldVO {
    public int type;
    public int subtype;
    public int count;

    public string fix_icon;
    public string fix_name;
    public string fix_desc;

    /// <summary>
    /// Only type, subtype and count are compared, so the fix_ display fields play no part; a null
    /// argument throws NullReferenceException.
    /// </summary>
    public bool isEqual(RewardBaseOldVO vo) {
        return type == vo.type && subtype == vo.subtype && count == vo.count;
    }

    public void setValue(int nType, int nSubtype, int nCount) {
        type = nType;
        subtype = nSubtype;
        count = nCount;
    }

    /// <summary>
    /// For card rewards ResourcePathConfig sets only the icon, so fix_name and fix_desc keep
    /// whatever they held before.
    /// </summary>
    public virtual void fixData() {
        ResourcePathConfig.ItemPathConfig(type, subtype, ref fix_name, ref fix_desc, ref fix_icon);
    }

    public bool IsVAp() {
        return type == PropertyUtil.TypeRes && subtype == PropertyUtil.SubTypeAP;
    }
    
    public bool IsVBp() {
        return type == PropertyUtil.TypeRes && subtype == PropertyUtil.SubTypeBP;
    }
    
    public bool IsFrindPoint() {
        return type == PropertyUtil.TypeRes && subtype == PropertyUtil.SubTypeFP;
    }
    
    /// <summary>
    /// Returns null for any reward that is not a card, without calling the card lookup.
    /// </summary>
    public GDS_CardVO GetCard() {
        if (type != PropertyUtil.TypeCard) return null;
        return GDSUtil.gds_GetCard(subtype);
    }

    /// <summary>
    /// Returns -1 rather than 0 for a reward that is not AP, so an AP reward with a count of 0 can
    /// still be told apart; the BP and friend-point getters below follow the same rule.
    /// </summary>
    public int GetVApCount() {
        if (type == PropertyUtil.TypeRes && subtype == PropertyUtil.SubTypeAP) {
            return count;
        }
        else {
            return -1;
        }
    }

    public int GetVBpCount() {
        if (type == PropertyUtil.TypeRes && subtype == PropertyUtil.SubTypeBP) {
            return count;
        }
        else {
            return -1;
        }
    }

    public int GetFriendPointCount() {
        if (type == PropertyUtil.TypeRes && subtype == PropertyUtil.SubTypeFP) {
            return count;
        }
        else {
            return -1;
        }
    }
};
