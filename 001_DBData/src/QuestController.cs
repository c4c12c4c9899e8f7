using System.Collections.Generic;
using DBData;
using SimpleJSON;
using System;
using System.Linq;
using UnityEngine;
using Firebase.Analytics;

public class QuestController : MVCElement {
    private bool canClaim = true;

    private void OnEnable() {
        app.mvcStart += MVCStart;
    }

    private void OnDisable() {
        app.mvcStart -= MVCStart;
    }

    /// <summary>
    /// Actions to perform when mvc starts
    /// </summary>
    private void MVCStart() {
        // Quests are filled only once the player has reached island 1.
        if (app.model.IslandsModel.PlayerIsland.IslandNumber >= Constants.UnlockIslandRequirement.Missions) {
            FillMissingQuests();
        }
    }

    /// <summary>
    /// Preload quests
    /// </summary>
    /// <param name="_userQuestsObj">_user quests object</param>
    public void PreloadQuests(UserQuests _userQuestsObj) {
        // The quest list is rebuilt from scratch. Pets whose saved id is no longer in Pet_Quests
        // get a freshly drawn quest, which is added asynchronously. An empty slot is left to
        // CheckQuestsTimers, which draws its quest once its cooldown has passed.
        app.model.QuestsModel.QuestList = new List<IQuest>();
        Dictionary<PetType, PetQuest> userPetQuests = _userQuestsObj.PetQuestList;
        app.model.QuestsModel.AllQuests = app.serverJsonManager.GetDicionaryOfJSONObject("Pet_Quests");

        //Iterate on pet quests
        foreach (PetType p in userPetQuests.Keys) {
            //If all quests key contains item quest key
            if (app.model.QuestsModel.AllQuests.ContainsKey(userPetQuests[p].Id)) {
                app.model.QuestsModel.QuestList.Add(GetNewQuest(userPetQuests[p].Id));
            }
            else if (!String.IsNullOrEmpty(userPetQuests[p].Id)) {
                ShuffleNewPetQuest(p, false);
            }
        }
    }

    /// <summary>
    /// Fills quests for newly unlocked pets
    /// </summary>
    public void FillMissingQuests() {
        foreach (Pet pet in app.model.UserModel.pets) {
            bool petQuestExists =
                app.model.QuestsModel.QuestList.Exists(
                    q => q.GetPetType().Equals(pet.PetType));
            // Pets that are not unlocked (level 0) never get a quest.
            if (!petQuestExists && pet.Level > 0) {
                SetNewPetQuest(pet.PetType, IQuest.GetEmptyQuest(), false);
            }
        }
    }

    /// <summary>
    /// Sets the tutorial quest
    /// </summary>
    /// <param name="tutorialCB">tutorialCB callback</param>
    public void SetTutorialQuest(Action tutorialCB) {
        bool questExists = app.model.UserModel.UserQuests.PetQuestList.ContainsKey(PetType.Pig);
        if (questExists) {
            // An empty saved id for the Pig means the tutorial quest has not been assigned yet.
            // Otherwise the callback runs at once.
            if (String.IsNullOrEmpty(app.model.UserModel.UserQuests.PetQuestList[PetType.Pig].Id)) {
                string tutorialQuestId = app.serverJsonManager.GetStringField("TutorialMission");
                SetNewPetQuest(PetType.Pig, GetNewQuest(tutorialQuestId), false, tutorialCB);
            }
            else {
                tutorialCB();
            }
        }
        else {
            string tutorialQuestId = app.serverJsonManager.GetStringField("TutorialMission");
            SetNewPetQuest(PetType.Pig, GetNewQuest(tutorialQuestId), false, tutorialCB);
        }
    }

    /// <summary>
    /// Gets the new quest
    /// </summary>
    /// <returns>The new quest</returns>
    /// <param name="questKey">Quest identifier</param>
    IQuest GetNewQuest(string questKey) {
        IQuest quest = IQuest.GetEmptyQuest();
        // An unknown or empty key gives an empty quest, not an exception.
        if (!String.IsNullOrEmpty(questKey) &&
            app.model.QuestsModel.AllQuests.ContainsKey(questKey)) {
            JSONObject jObj = app.model.QuestsModel.AllQuests[questKey];
            quest = QuestFromJSONObject(jObj);
            quest.Id = questKey;
            quest.QuestState = QuestStates.Progress;
        }

        return quest;
    }

    /// <summary>
    /// Creates a quest from JSON
    /// </summary>
    /// <returns>The quest</returns>
    /// <param name="jObj">Json object</param>
    IQuest QuestFromJSONObject(JSONObject jObj) {
        IQuest quest;
        // Enum.Parse throws if the CountType text is not a defined CountType name.
        CountType countType = (CountType) Enum.Parse(typeof(CountType), JMng._JMng.GetStringField("CountType", jObj));
        if (countType == CountType.Instant) {
            quest = InstantQuestExtension.FromJson(new InstantQuest(), jObj);
        }
        else {
            quest = ProgressiveQuestExtension.FromJson(new ProgressiveQuest(), jObj);
        }

        return quest;
    }

    /// <summary>
    /// Check quests timers
    /// </summary>
    public void CheckQuestsTimers() {
        TimeSpan questTimer = new TimeSpan(0, 0, app.serverJsonManager.GetIntField("MissionCooldown", null));
        foreach (PetType pet in app.model.UserModel.UserQuests.PetQuestList.Keys) {
            CheckQuestTimer(pet);
        }
    }

    /// <summary>
    /// Checks individual quest timer
    /// </summary>
    /// <param name="petType">Pet type</param>
    void CheckQuestTimer(PetType petType) {
        // ReloadTimer holds milliseconds, and the result is compared against UTC time.
        DateTime reloadTime = DBUtils.DateTimeFromMilliseconds(app.model.UserModel.UserQuests.PetQuestList[petType].ReloadTimer);
        TimeSpan t = reloadTime - DateTime.UtcNow;
        // A new quest is drawn only after the reload time has passed and the slot is empty.
        // An empty slot is checked again after the remaining seconds; an occupied slot is not
        // checked again (ClaimQuest starts the check when it empties the slot).
        if (t.TotalSeconds <= 0 && String.IsNullOrEmpty(app.model.UserModel.UserQuests.PetQuestList[petType].Id)) {
            ShuffleNewPetQuest(petType, false);
        }
        else if (String.IsNullOrEmpty(app.model.UserModel.UserQuests.PetQuestList[petType].Id)) {
            ExtensionMethods.ExecuteDelayed(this, CheckQuestTimer, petType, (float) t.TotalSeconds);
        }
    }

    /// <summary>
    /// Shuffles a new quest
    /// </summary>
    /// <param name="petType">Pet type</param>
    /// <param name="adsSkipped">If set to <c>true</c> ads skipped</param>
    /// <param name="newPetQuestCB">New pet quest callback</param>
    public void ShuffleNewPetQuest(PetType petType, bool adsSkipped, Action newPetQuestCB = null) {
        // The pet's existing quest is removed from QuestList before the replacement is drawn.
        int index = app.model.QuestsModel.QuestList.FindIndex(q => q.GetPetType() == petType);
        if (index >= 0) {
            app.model.QuestsModel.QuestList.RemoveAt(index);
        }

        List<string> lastQuests = GetLastQuests();
        List<PetQuest> questsList = app.model.UserModel.UserQuests.PetQuestList.Values.ToList();

        // The quest is drawn, every one alike, from those that are not among the last three saved,
        // not already held by any pet, and unlocked by the current island; with none left the
        // draw throws.
        List<string> candidates = app.model.QuestsModel.AllQuests.Keys.Where(key =>
            !lastQuests.Contains(key) &&
            questsList.Find(q => q.Id == key) == null &&
            GetNewQuest(key).UnlockIsland <= app.model.IslandsModel.CurrentIslandNumber).ToList();
        IQuest newQuest = GetNewQuest(candidates[UnityEngine.Random.Range(0, candidates.Count)]);

        SetNewPetQuest(petType, newQuest, adsSkipped, newPetQuestCB);
    }

    /// <summary>
    /// Sets a new quest for a specified pet
    /// </summary>
    /// <param name="petType">Pet type</param>
    /// <param name="adsSkipped">If set to <c>true</c> ads skipped</param>
    /// <param name="newPetQuestCB">New pet quest callback</param>
    public void SetNewPetQuest(PetType petType, IQuest questItem, bool adsSkipped,
                               Action newPetQuestCB = null) {
        PetQuest quest = new PetQuest();
        quest.Id = questItem.Id;
        quest.Difficulty = GetQuestDifficulty(petType);
        quest.Progression = 0;
        quest.ReloadTimer = 0;

        // The outgoing quest id is saved to the recent history, and the pet's record and the quest
        // list hold the new quest at once, so a draw made before the server answers (the start
        // draws every cooled-down slot in one go) does not take a quest another pet is being given.
        if (app.model.UserModel.UserQuests.PetQuestList.ContainsKey(petType)) {
            SaveLastQuest(app.model.UserModel.UserQuests.PetQuestList[petType].Id);
        }
        app.model.UserModel.UserQuests.PetQuestList[petType] = quest;
        app.model.QuestsModel.QuestList.Add(questItem);

        UserDB.SetPetQuest(petType, quest, adsSkipped, userQuests => {
            app.model.UserModel.UserQuests = userQuests;

            if (newPetQuestCB != null) {
                newPetQuestCB();
            }
        }, null);
    }

    private QuestDifficulty GetQuestDifficulty(PetType petType) {
        //Get difficulty thresholds
        Dictionary<string, List<int>> thresholds =
            app.serverJsonManager.GetDictionaryOfIntList("Pet_Mission_Levels");
        //Get all pets level
        List<int> petThresholds = thresholds[petType.ToString()];
        int result = 0;
        // This assumes the pet exists in the user's pets. Find returns null otherwise.
        int petLvl = app.model.UserModel.pets.Find(p => p.PetType == petType).Level;

        // The difficulty is the highest index whose threshold is at or below the pet's level. If
        // no threshold is met it is 0. With thresholds [1, 5, 10] and level 7 the result is 1.
        for (int i = 0; i < petThresholds.Count; i++) {
            if (petThresholds[i] <= petLvl) {
                result = i;
            }
        }

        return (QuestDifficulty) result;
    }

    /// <summary>
    /// Gets the last 3 quests completed
    /// </summary>
    /// <returns>The last quests.</returns>
    public List<string> GetLastQuests() {
        List<string> lastQuests = new List<string>();
        for (int i = 0; i < 3; i++) {
            if (PlayerPrefs.HasKey("completed_quest_" + i)) {
                lastQuests.Add(PlayerPrefs.GetString("completed_quest_" + i));
            }
        }

        return lastQuests;
    }

    /// <summary>
    /// Saves the last completed quest, keeping at most 3
    /// </summary>
    /// <param name="questId">Quest identifier</param>
    public void SaveLastQuest(string questId) {
        List<string> lastQuests = GetLastQuests();
        // The history holds at most three ids, oldest first. The oldest is dropped before a new
        // one is appended, and the keys are rewritten from index 0.
        if (lastQuests.Count >= 3) {
            lastQuests.RemoveAt(0);
        }

        lastQuests.Add(questId);
        for (int i = 0; i < lastQuests.Count; i++) {
            PlayerPrefs.SetString("completed_quest_" + i, lastQuests[i]);
        }
    }

    /// <summary>
    /// Checks all quests
    /// </summary>
    public void CheckAllQuests() {
        for (int i = 0; i < app.model.QuestsModel.QuestList.Count; i++) {
            if (app.model.QuestsModel.QuestList[i].QuestState != QuestStates.Empty) {
                app.model.QuestsModel.QuestList[i].CheckProgress();
            }
        }
    }

    /// <summary>
    /// Generic event progress
    /// </summary>
    /// <param name="type">Quest type</param>
    /// <param name="source">Quest source</param>
    /// <param name="subType">Quest sub type</param>
    /// <param name="quantity">Amount of quests</param>
    public void EventProgress(QuestType type, QuestSources source, string subType, int quantity = 1) {
        IQuest currentQuest;
        for (int i = 0; i < app.model.QuestsModel.QuestList.Count; i++) {
            currentQuest = app.model.QuestsModel.QuestList[i];
            if ((currentQuest.QuestState == QuestStates.Progress) && (currentQuest.Type == type) &&
                app.model.UserModel.pets.Exists(p => p.PetType.Equals(currentQuest.GetPetType()) && p.Level > 0)) {
                if (currentQuest.IsGeneralQuest()) {
                    // General quests take progress only from events that have source Any and
                    // subtype Any.
                    if ((source == QuestSources.Any) && subType == AnyPetQuest.Any.ToString()) {
                        currentQuest.IncrementProgress(quantity);
                    }
                }
                else {
                    bool handledByPet = false;
                    //Check if it's a quest for current pet action in island
                    if (source == QuestSources.PetSelf) {
                        if (currentQuest.Subtype == subType || currentQuest.Subtype == AnyPetQuest.Any.ToString()) {
                            if (!currentQuest.IsGeneralQuest()) {
                                // Only the active pet's quest gains progress. A matching quest of
                                // another pet is still marked handled, so the generic source check
                                // below skips it.
                                if (currentQuest.GetPetType() == app.model.UserModel.activePet) {
                                    currentQuest.IncrementProgress(quantity);
                                }
                                handledByPet = true;
                            }
                        }
                    }

                    // A quest whose source is Any accepts any source, as long as its subtype
                    // matches or is Any.
                    if (!handledByPet && (currentQuest.Source == source || currentQuest.Source == QuestSources.Any)) {
                        if (currentQuest.Subtype == subType || currentQuest.Subtype == AnyPetQuest.Any.ToString()) {
                            if (!currentQuest.IsGeneralQuest()) {
                                currentQuest.IncrementProgress(quantity);
                            }
                        }
                    }
                }

                MVCApplication.instance.controller.questController.CheckQuestStatus();
            }
        }
    }

    /// <summary>
    /// Event progress for multiple events
    /// </summary>
    /// <param name="progressList"></param>
    public void EventProgress(List<QuestProgress> progressList) {
        for (int i = 0; i < app.model.QuestsModel.QuestList.Count; i++) {
            // A quest takes at most one event of the list: after a match the event loop stops and
            // the next quest is tested against every event.
            for (int j = 0; j < progressList.Count && i < app.model.QuestsModel.QuestList.Count; j++) {
                IQuest currentQuest = app.model.QuestsModel.QuestList[i];
                if ((currentQuest.QuestState == QuestStates.Progress) &&
                    (currentQuest.Type == progressList[j].questType) &&
                    app.model.UserModel.pets.Exists(p => p.PetType.Equals(currentQuest.GetPetType()) && p.Level > 0)) {
                    if (currentQuest.IsGeneralQuest()) {
                        if (progressList[j].questSource == QuestSources.Any &&
                            progressList[j].questSubType == AnyPetQuest.Any.ToString()) {
                            currentQuest.IncrementProgress(progressList[j].quantity);
                            break;
                        }
                    }
                    else {
                        bool handledByPet = false;
                        //Check if it's a quest for current pet action in island
                        if (progressList[j].questSource == QuestSources.PetSelf) {
                            if (currentQuest.Subtype == progressList[j].questSubType ||
                                currentQuest.Subtype == AnyPetQuest.Any.ToString()) {
                                if (!currentQuest.IsGeneralQuest()) {
                                    // A PetSelf action counts only for the active pet's quest.
                                    // Other pet-specific quests with a matching subtype are marked
                                    // as handled so that the source check below cannot count it
                                    // for them.
                                    if (currentQuest.GetPetType() == app.model.UserModel.activePet) {
                                        currentQuest.IncrementProgress(progressList[j].quantity);
                                        break;
                                    }
                                    handledByPet = true;
                                }
                            }
                        }

                        if (!handledByPet && (currentQuest.Source == progressList[j].questSource ||
                            currentQuest.Source == QuestSources.Any)) {
                            if (currentQuest.Subtype == progressList[j].questSubType ||
                                currentQuest.Subtype == AnyPetQuest.Any.ToString()) {
                                if (!currentQuest.IsGeneralQuest()) {
                                    currentQuest.IncrementProgress(progressList[j].quantity);
                                    break;
                                }
                            }
                        }
                    }

                    MVCApplication.instance.controller.questController.CheckQuestStatus();
                }
            }
        }
    }

    /// <summary>
    /// Sends the progress.
    /// </summary>
    /// <param name="quest">Quest.</param>
    /// <param name="progressCB">Progress callback</param>
    public virtual void SendProgress(IQuest quest, Action progressCB) {
        if (quest.QuestState == QuestStates.Completed) {
            // The completion is logged before progression is saved, so it is logged even if the
            // save fails.
            AnalyticsPlugin.LogEvent("Mission", new Dictionary<string, string> {
                {"Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString()},
                {"Level", ((int) quest.GetPetQuest().Difficulty).ToString()},
                {"Objective", quest.Objective.ToString()},
                {"ID", quest.Id},
                {"Status", "Completed"}
            });
        }

        UserDB.SetPetQuestProgression(quest.GetPetType(), quest.GetPetQuest().Progression, () => {
            progressCB();
        }, null);
    }

    /// <summary>
    /// Claims the quest
    /// </summary>
    /// <param name="petType">Pet type</param>
    /// <param name="claimedCB">Claimed callback</param>
    public virtual void ClaimQuest(PetType petType, Action claimedCB) {
        // This blocks a second claim until the server replies. If the callback never runs,
        // canClaim stays false.
        if (canClaim) {
            canClaim = false;

            PetQuest petQuest = PetQuest.GetEmptyQuest();
            // The claimed quest is located by the id it had before the slot is emptied, because
            // the callback replaces UserQuests.
            IQuest questToRemove =
                app.model.QuestsModel.QuestList.Find(q =>
                                                         q.Id.Equals(
                                                             app.model.UserModel.UserQuests.PetQuestList[petType].Id));
            app.hudManager.interactionManager.DisableAllTouches();

            UserDB.SetPetQuest(petType, petQuest, false, userQuests => {
                canClaim = true;
                app.model.UserModel.UserQuests = userQuests;
                app.model.QuestsModel.QuestList.Remove(questToRemove);
                // The caller refills the slot from the models, so they are replaced first.
                claimedCB();
                // This starts the cooldown check for the now-empty slot.
                CheckQuestTimer(petType);
            }, null);
        }
    }

    /// <summary>
    /// Checks the quest status.
    /// </summary>
    public void CheckQuestStatus(bool ignoreActivated = false) {
        app.hudManager.popUpsHandler.petQuestsPopup.CheckMissionsAvailability();
        app.hudManager.popUpsHandler.petQuestsPopup.CheckNotificationIcon(ignoreActivated, false);
    }
}

/// <summary>
/// One action to apply to quests. Subtype Any together with source Any also feeds general quests.
/// </summary>
public class QuestProgress {
    public QuestType questType;
    public QuestSources questSource;
    public string questSubType;
    public int quantity;

    public QuestProgress(QuestType qT, QuestSources qS, string qSub, int qnt) {
        questType = qT;
        questSource = qS;
        questSubType = qSub;
        quantity = qnt;
    }
}
