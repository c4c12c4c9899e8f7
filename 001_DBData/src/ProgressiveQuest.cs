/*
 * A quest whose progress accumulates, with each report adding its quantity. When the total reaches
 * the value for the pet quest's difficulty, it is capped there and the controller's callback marks
 * the quest Completed. A smaller total is marked Progress instead. After sending, the pet quests
 * popup is told whether the target has been reached.
 */
using System;

public class ProgressiveQuest : IQuest {

  private int _lastProgress;

  public ProgressiveQuest() { }

  // This method register your progress
  public override void IncrementProgress(int quantity) {
    DBData.PetQuest petQuest = GetPetQuest();
    // With no pet quest, the report is dropped.
    if (petQuest != null) {
      _lastProgress = GetPetQuest().Progression;
      GetPetQuest().Progression += quantity;
      CheckProgress();
    }
  }

  public override void CheckProgress() {
    // no registering a progression of 0 please
    if (GetPetQuest().Progression != _lastProgress) {
      // Check if completed
      if (GetPetQuest().Progression >= Values[(int)GetPetQuest().Difficulty]) {
        // cap progress on current objective
        GetPetQuest().Progression = Values[(int)GetPetQuest().Difficulty];

        MVCApplication.instance.controller.questController.SendProgress(this, () => {
          QuestState = QuestStates.Completed;
        });
      } else {
        MVCApplication.instance.controller.questController.SendProgress(this, () => {
          QuestState = QuestStates.Progress;
        });
      }
      // refresh ui
      MVCApplication.instance.hudManager.popUpsHandler.petQuestsPopup.ProgressIndicator(GetPetType(), (GetPetQuest().Progression >= Values[(int)GetPetQuest().Difficulty]));
    }
  }

  public override int GetTargetProgression() {
    return Values[(int)GetPetQuest().Difficulty];
  }
}


public static class ProgressiveQuestExtension {
  public static ProgressiveQuest FromJson(this ProgressiveQuest me, JSONObject jObc) {

    me.FromJsonObj<ProgressiveQuest>(me, jObc);

    return me;
  }
}
