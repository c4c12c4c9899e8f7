/*
 * Holds every quest as JSON keyed by string, plus a list of IQuest items.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class QuestsModel : MVCElement
{
    public Dictionary<string, JSONObject> AllQuests;
    public List<IQuest> QuestList = new List<IQuest>();
}
