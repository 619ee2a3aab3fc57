/*
 * A login-reward entry: a reward plus a times count and a claimed flag, with a check for whether
 * it pays gold.
 */
using UnityEngine;
using FC;
using FC.Net;
using Newtonsoft.Json.Linq;

public class LoginRewardVO : RewardBaseOldVO {
    public int times;
    public bool getted;

    public bool isGold {
        get {
            return type == PropertyUtil.TypeRes && subtype == PropertyUtil.SubTypeGold;
        }
    }
};
