/*
 * A quest counted in whole steps, where a progress report adds one step only if it reaches the
 * value for the pet quest's difficulty. When the step count moves, the progress goes to the quest
 * controller. The controller's callback marks the quest Completed once the Steps target is met, or
 * Progress otherwise, and the pet quests popup is refreshed.
 */
using System;

public class InstantQuest : IQuest {

  private int _lastProgress;
  private int _tmpProgress;

  public InstantQuest() { }

  // This method register your progress
  public override void IncrementProgress(int quantity) {
    _lastProgress = GetPetQuest().Progression;
    _tmpProgress = quantity;
    CheckProgress();
  }

  public override void CheckProgress() {
    // _tmpProgress is cleared below, so reports never add up. With a value of 100, a report of 120
    // adds a step, while two reports of 60 add none.
    if (_tmpProgress >= Values[(int)GetPetQuest().Difficulty])
      GetPetQuest().Progression++;
    if (GetPetQuest().Progression != _lastProgress) {
      if (GetPetQuest().Progression >= Steps[(int)GetPetQuest().Difficulty]) {
        MVCApplication.instance.controller.questController.SendProgress(this, () => {
          QuestState = QuestStates.Completed;
        });
      } else {
        MVCApplication.instance.controller.questController.SendProgress(this, () => {
          QuestState = QuestStates.Progress;
        });
      }
      // refresh ui
      MVCApplication.instance.hudManager.popUpsHandler.petQuestsPopup.ProgressIndicator(GetPetType(), (GetPetQuest().Progression != _lastProgress));
    }
    _tmpProgress = 0;
  }

  public override int GetTargetProgression() {
    return Steps[(int)GetPetQuest().Difficulty];
  }
}


public static class InstantQuestExtension {
  public static InstantQuest FromJson(this InstantQuest me, JSONObject jObc) {

    me.FromJsonObj<InstantQuest>(me, jObc);

    if (JMng._JMng.HasField("Steps", jObc)) {
      me.Steps = JMng._JMng.GetIntList("Steps", jObc);
    }
    return me;
  }
}
