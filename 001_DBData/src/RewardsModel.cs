/*
 * Stores the time of the last reward redemption and a list of reward ids.
 */
using UnityEngine;
using System.Collections.Generic;
using DBData;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

[System.Serializable]
public class RewardsModel : MVCElement
{
    public DateTime lastRewardRedeem;
    public List<string> rewardIds = new List<string>();
}
