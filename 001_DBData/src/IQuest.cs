/*
 * Base type for quests. FromJsonObj fills the fields from a JSON object, subclasses supply the
 * progress logic, and pet quests are found by matching Id against the user's PetQuestList. Setting
 * QuestState to Completed immediately asks the quest controller to recheck quest status, so the
 * controller must exist before any quest is marked complete.
 */
using System;
using System.Collections.Generic;

using DBData;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;

[System.Serializable]
public abstract class IQuest {
    //QuestFields
    public string Id;
    public string Title;
	public ConditionType Condition;
	public ObjectiveType Objective;
    public QuestType Type; //Вид квеста(атака, крипотошахт)
    public string Subtype; //Под вид квеста
    public CountType CountType;
	public QuestSources Source;
    public List<int> Values;
    public List<int> Steps;
    public int UnlockIsland;
    //Текущее состояние квеста
    private QuestStates questState;
    public QuestStates QuestState {
        get { return questState; }
        set {
            questState = value;
            if (questState == QuestStates.Completed) {
                MVCApplication.instance.controller.questController.CheckQuestStatus();
            }
        }
    }

	/// <summary>
	/// Returns an InstantQuest with an empty Id, which IsEmptyQuest treats as empty; Title,
	/// Condition and Steps keep their type defaults.
	/// </summary>
	public static IQuest GetEmptyQuest() {
		IQuest quest = new InstantQuest();
		quest.Id = string.Empty;
		quest.questState = QuestStates.Empty;
		quest.Values = new List<int>();
		quest.Type = QuestType.AttackAction;
		quest.Source = QuestSources.Any;
		quest.Subtype = string.Empty;
		return quest;
	}

    public abstract void CheckProgress(); //Проверить состояние квеста
    public abstract void IncrementProgress(int quantity); //Увепичить прогресс квеста
    public abstract int GetTargetProgression(); //Получить текущую цель на прохождение квеста 

	/// <summary>
	/// Copies fields into the quest argument, not into this instance. Enum fields go through
	/// Enum.Parse, which throws on a name matching no member. An absent Condition or Objective
	/// falls back to its empty member, while other absent keys leave the field as it was.
	/// </summary>
	public void FromJsonObj<T>(T quest, JSONObject jObc) where T : IQuest {

		// The stored Id is the Localization text for the JSON value, not the raw value.
		if (JMng._JMng.HasField("Id", jObc))
			quest.Id = Localization.Instance.GetText(JMng._JMng.GetStringField("Id", jObc));
		if (JMng._JMng.HasField("Title", jObc))
			quest.Title = JMng._JMng.GetStringField("Title", jObc);
		if (JMng._JMng.HasField("Condition", jObc))
			quest.Condition = (ConditionType) System.Enum.Parse(typeof(ConditionType), JMng._JMng.GetStringField("Condition", jObc));
		else
			quest.Condition = ConditionType.empty;
		if (JMng._JMng.HasField("Objective", jObc))
			quest.Objective = (ObjectiveType) System.Enum.Parse(typeof(ObjectiveType), JMng._JMng.GetStringField("Objective", jObc));
		else
			quest.Objective = ObjectiveType.empty;
		if (JMng._JMng.HasField("Values", jObc))
			quest.Values = JMng._JMng.GetIntList("Values", jObc);
		if (JMng._JMng.HasField("Type", jObc))
			quest.Type = (QuestType)System.Enum.Parse(typeof(QuestType), JMng._JMng.GetStringField("Type", jObc));
		if (JMng._JMng.HasField("Source", jObc))
			quest.Source = (QuestSources) System.Enum.Parse(typeof(QuestSources), JMng._JMng.GetStringField("Source", jObc));
		if (JMng._JMng.HasField("Subtype", jObc))
            quest.Subtype = JMng._JMng.GetStringField("Subtype", jObc);
        if (JMng._JMng.HasField("UnlockIsland", jObc))
            quest.UnlockIsland = JMng._JMng.GetIntField("UnlockIsland", jObc);
        if (JMng._JMng.HasField("CountType", jObc))
            quest.CountType = (CountType) System.Enum.Parse(typeof(CountType), JMng._JMng.GetStringField("CountType", jObc));
    }

    public virtual PetQuest GetPetQuest() {
        UserModel userModel = MVCApplication.instance.model.UserModel;
        UserQuests userQuests = userModel.UserQuests;
        // Returns the entry only when its Id matches and its key equals GetPetType(), so a quest
        // Id shared by several pets resolves to the pet that GetPetType picks.
        foreach (PetType petType in userQuests.PetQuestList.Keys) {
            if (userQuests.PetQuestList[petType].Id == this.Id && petType == this.GetPetType()) {
                return userQuests.PetQuestList[petType];
            }
        }
        return null;
    }

    public virtual PetType GetPetType() {
        var result = PetType.Pig;
        UserModel userModel = MVCApplication.instance.model.UserModel;
        UserQuests userQuests = userModel.UserQuests;
        // There is no early exit: with several matches the last key enumerated wins, and with none
        // the result stays Pig.
        foreach (PetType petType in userQuests.PetQuestList.Keys) {
            if (userQuests.PetQuestList[petType].Id == this.Id) {
                result = petType;
            }
        }
        return result;
    }

	public virtual bool IsGeneralQuest() {
		if (Source == QuestSources.Any && Subtype == "Any")
			return true;
		return false;
	}

	public virtual bool IsEmptyQuest() {
		return string.IsNullOrEmpty(Id);
	}
}
