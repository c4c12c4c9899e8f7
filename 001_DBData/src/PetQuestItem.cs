/*
 * Drives one pet's quest slot: it shows a locked slot, an active quest with progress and
 * condition/objective prefabs, or a cooldown countdown to the next quest, and it animates the
 * pet's Spine emoji and the top ribbon to match. Setup assigns the emoji first and then calls
 * FillQuestData, which picks the view from the user's PetQuestList entry and the QuestsModel quest
 * list. Skipping with gems or a video, cooldown expiry and claiming end in GetNewQuest or
 * FillQuestData, and both re-read the model. m_petType and buttonQuestState carry state between
 * these calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using GameSparks.RT;
using TMPro;
using GameSparks.Core;
using GameSparks.Api.Messages;
using UnityEngine.Purchasing;
using Spine;

public class PetQuestItem : MVCElement
{
    #region VARIABLES
    [SerializeField] private SkeletonAnimation m_skeletonAnimation;

	[SerializeField] private TextMeshProUGUI m_title;

	[SerializeField] private Animator m_topAnimator;
	[SerializeField] private GameObject m_missionObject;
	[SerializeField] private TextMeshProUGUI m_description;
	[SerializeField] private Slider m_progressBar;
	[SerializeField] private TextMeshProUGUI m_progressText;

	[SerializeField] private GameObject m_coolDownObject;
	[SerializeField] private TextMeshProUGUI m_timerText;
	[SerializeField] private Slider m_cooldownBar;
	[SerializeField] private TimerRoutine m_timer;

	[SerializeField] private GameObject m_lockedObject;
	[SerializeField] private TextMeshProUGUI m_lockedText;

	[SerializeField] private GameObject m_pnlRight;
	[SerializeField] private GameObject m_buttonClaim;
	[SerializeField] private Button m_buttonSkip;

	[SerializeField] private GameObject m_condition_container;
	[SerializeField] private GameObject m_objective_container;
	/// <summary>
	/// These hold the prefab instances made by SetQuestConditionObjective, so the next call can
	/// destroy them before it adds new ones.
	/// </summary>
	private GameObject m_condition_object;
	private GameObject m_objective_object;

	private PetType m_petType;

    Animator m_animator;
	/// <summary>
	/// Holds the last state passed to SetupButton, so UpdateButton can rebuild the right-hand panel
	/// without the quest.
	/// </summary>
	QuestStates buttonQuestState;

    /// <summary>
    /// Returns a fixed span of 0 hours, 1 minute and 0 seconds.
    /// </summary>
    TimeSpan AdsResetFromJson
    {
        get{ return new TimeSpan(0,1,0);}
    }

	void OnEnable()
	{
		// Fetched on each enable. ShowHideQuest and GetNewQuest use m_animator, so the slot must
		// have been enabled at least once before they run.
		m_animator = GetComponent<Animator>();
    }

	public void Setup(PetType petType, Action setupCB = null)
	{
		// Quest data is filled only after the emoji has been assigned, because later steps set
		// animations on m_skeletonAnimation. setupCB runs after FillQuestData finishes.
		AssetsManager.instance.AssignEmoji(petType, m_skeletonAnimation, "Normal", () => 
			{
				FillQuestData(petType, false, false, () =>
					{
						if(setupCB != null)
							setupCB();
					});
			});	
	}
    
	void FillQuestData(PetType petType, bool animateQuest, bool adsSkipped, Action fillCB = null)
	{
        // Two cases fall through to the locked slot: a pet with no PetQuestList entry, and a pet
        // the user does not own at level 1 or above.
        DBData.PetQuest petQuest = null; 
        if(app.model.UserModel.UserQuests.PetQuestList.ContainsKey(petType))
            petQuest = app.model.UserModel.UserQuests.PetQuestList[petType];
		m_petType = petType;

        if(petQuest != null && app.model.UserModel.pets.Exists(p => p.PetType.Equals(petType) && p.Level > 0))
		{
			if(!string.IsNullOrEmpty(petQuest.Id))
			{
				//quest still valid
				if(app.model.QuestsModel.QuestList.Exists(q => q.Id.Equals(petQuest.Id)))
				{
                    IQuest petQuestFromModel = app.model.QuestsModel.QuestList.Find(q => q.Id.Equals(petQuest.Id));
				
					SetupQuest(petQuest, petQuestFromModel, adsSkipped);

					// With animateQuest the ribbon colour comes from the trigger in ShowHideQuest.
					// Otherwise the ribbon plays the "complete" clip or the clip named after the
					// objective's ribbon colour. That play call is handed to ExecuteAfterActive
					// along with the ribbon's object.
					if(animateQuest)
						ShowHideQuest(true, petQuestFromModel.Objective);
					else
					{
						string animationName = petQuestFromModel.QuestState == QuestStates.Completed ? "itemMissionColor_anim_complete" : string.Format("itemMissionColor_anim_{0}", Array.Find(app.inGameObjectReferences.missionObjectives, (MissionObjectives obj) => { return obj.ObjectiveType == petQuestFromModel.Objective; }).ribbonColorName);
						app.controller.questController.ExecuteAfterActive(m_topAnimator.gameObject, () => 
							{
								m_topAnimator.Play(animationName);
							});
					}
				}
				else
				{
					//quest not valid anymore
					GetNewQuest(false);
				}
			}
			else
			{
				//empty quest
				EmptyQuest(petQuest);
				m_topAnimator.SetTrigger("ColorGrey");
			}
		}
		else
		{
			SetLockedSlot();
		}

        // Runs after every branch, the locked one included, and before fillCB.
        MVCApplication.instance.controller.questController.CheckQuestStatus();

        if(fillCB != null)
            fillCB();
    }

	void ShowHideQuest(bool isOn, ObjectiveType objectiveType = ObjectiveType.attack)
	{
		// The trigger name is "Color" plus the ribbon colour of the matching MissionObjectives
		// entry, so a ribbon colour X gives "ColorX". The lookup runs even when hiding, then using
		// the default objective, attack.
		string animationName = string.Format("Color{0}", Array.Find(app.inGameObjectReferences.missionObjectives, (MissionObjectives obj) => { return obj.ObjectiveType == objectiveType; }).ribbonColorName);
		
		if(isOn)
		{
			m_topAnimator.SetTrigger(animationName);
			m_animator.SetTrigger("ShowQuest");
		}
		else
		{
			m_animator.SetTrigger("HideQuest");
		}
	}

	public void SetLockedSlot()
	{
		// Hides the mission view, the cooldown view and the right panel. The island in the locked
		// text is shown one-based, as in the pet list.
		m_lockedObject.SetActive(true);
		m_missionObject.SetActive(false);
		m_coolDownObject.SetActive(false);

		m_topAnimator.SetTrigger("ColorGrey");

		m_pnlRight.SetActive(false);

		m_title.text = Localization.Instance.GetText("m_title_locked");
		m_lockedText.text = string.Format(Localization.Instance.GetText("m_description_locked"), app.controller.petController.GetPetUnlockIsland(m_petType)+1) ;
		SetupEmoji(QuestStates.Locked);
		SetupButton(QuestStates.Locked);
    }

	public void EmptyQuest(DBData.PetQuest petQuest)
	{
		m_missionObject.SetActive (false);
		m_coolDownObject.SetActive (true);

		m_lockedText.gameObject.Deactivate();

		// Update(0) applies the skeleton's current animation state at once, with no elapsed time.
		m_skeletonAnimation.Update(0);

		// StartTimer is handed to ExecuteAfterActive with this slot's object rather than called
		// directly.
		app.controller.questController.ExecuteAfterActive(this.gameObject, StartTimer);

		SetupEmoji(QuestStates.Empty);
		SetupButton(QuestStates.Empty);
    }



	public void StartTimer()
	{
        //time left to the next quest reset
        //reset lenght
        TimeSpan questResetLenght = new TimeSpan(0,0, app.serverJsonManager.GetIntField("MissionCooldown"));
		//time left until reset
        DateTime novaData = DBData.DBUtils.DateTimeFromMilliseconds(app.model.UserModel.UserQuests.PetQuestList[m_petType].ReloadTimer);
        TimeSpan timeRemaining = (novaData - DateTime.UtcNow);
		
		// The bar shows the fraction of the cooldown still left: 1800 s remaining of a 3600 s
		// cooldown gives 0.5, so the bar empties over time. The text prints hours unpadded and
		// minutes and seconds with two digits, as in 1:05:09. Days are not part of TimeSpan.Hours,
		// so they are not shown.
		m_cooldownBar.value = (float)(timeRemaining.TotalSeconds / questResetLenght.TotalSeconds);
		m_timerText.text = (string.Format("{0:D1}:{1:D2}:{2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds));

		m_title.text = Localization.Instance.GetText("m_title_cooldown");

        float totalElapsed = 0f;
        // Each tick's elapsed value is treated as seconds and subtracted in whole milliseconds.
        // The remaining time is kept in the closure and is not read from the clock again.
        m_timer.StartTimer(1f, (float elapsed) => 
            {
                totalElapsed += elapsed;
                
                timeRemaining -= new TimeSpan(0, 0, 0, 0, (int)(elapsed*1000f));
                
                m_cooldownBar.value = (float)(timeRemaining.TotalSeconds / questResetLenght.TotalSeconds);
                m_timerText.text = (string.Format("{0:D1}:{1:D2}:{2:D2}", timeRemaining.Hours, timeRemaining.Minutes, timeRemaining.Seconds));

                // At zero or below a new quest is requested and the countdown stops. GetNewQuest
                // also stops the timer.
                if(timeRemaining.TotalSeconds <= 0)
                {
                    GetNewQuest(false);
                    m_timer.StopTimer();
                }
            });
    }

	public void SetupQuest(DBData.PetQuest petQuest, IQuest quest, bool adsSkipped)
    {
		m_missionObject.SetActive(true);
		m_coolDownObject.SetActive(false);

		m_lockedText.gameObject.Deactivate();

		Localization localization = Localization.Instance;

		// Progressive quests measure progress against Values and instant quests against Steps,
		// each indexed by the quest's difficulty. Any other IQuest type leaves the bar as it was.
		if(quest is ProgressiveQuest)
		{
			SetProgressiveView(petQuest, quest as ProgressiveQuest);
		}
		else if(quest is InstantQuest)
		{
			SetInstantView(petQuest, quest as InstantQuest);
		}

		// A description with a {0} placeholder gets a value. For Gold subtypes that is the text
		// value of the roulette slice named by the subtype; otherwise it is the Values target at
		// the quest's difficulty.
		if(localization.GetText(petQuest.Id).Contains("{0}"))
		{
			if(quest.Subtype.Contains("Gold"))
				m_description.text = string.Format(localization.GetText(petQuest.Id), app.model.RouletteModel.rouletteReference.GetSliceByName(quest.Subtype).sliceData.sliceTextValue);
			else
				m_description.text = string.Format(localization.GetText(petQuest.Id), quest.Values[(int)petQuest.Difficulty]);
		}
		else
		{
			m_description.text = localization.GetText(petQuest.Id);
		}
		m_title.text = localization.GetText(quest.Title);

        SetQuestConditionObjective(quest);

        SetupEmoji(quest.QuestState);

		// After a video skip the button is not set here; the popup's QuestSkippedByAdsCB is called
		// instead.
		if(!adsSkipped)
        	SetupButton(quest.QuestState);
		else
			app.hudManager.popUpsHandler.petQuestsPopup.QuestSkippedByAdsCB();
    }

	void SetQuestConditionObjective(IQuest quest)
	{
		// Earlier prefab instances are destroyed first, so repeated setups do not stack objects in
		// the containers. Unity carries out Destroy at the end of the frame.
		if(m_condition_object != null)
		{
			Destroy(m_condition_object);
		}
		if(m_objective_object != null)
		{
			Destroy(m_objective_object);
		}


		// A condition or objective of type empty, or a reference without a prefab, adds nothing.
		// Only the objective branch activates its container.
		if(quest.Condition != ConditionType.empty)
		{
			MissionConditions conditionReference = Array.Find(app.inGameObjectReferences.missionConditions, (MissionConditions obj) => { return obj.ConditionType == quest.Condition; });
			if(conditionReference.ConditionPrefab != null)
			{
				GameObject conditionObject = null;

				conditionObject = GameObject.Instantiate(conditionReference.ConditionPrefab);
				conditionObject.transform.SetParent(m_condition_container.transform, false);

				m_condition_object = conditionObject;
			}
		}

		if(quest.Objective != ObjectiveType.empty)
		{
			MissionObjectives objectiveReference = Array.Find(app.inGameObjectReferences.missionObjectives, (MissionObjectives obj) => { return obj.ObjectiveType == quest.Objective; });
			if(objectiveReference.ObjectivePrefab != null)
			{
				GameObject objectiveObject = null;

				objectiveObject = GameObject.Instantiate(objectiveReference.ObjectivePrefab);
				objectiveObject.transform.SetParent(m_objective_container.transform, false);

				m_objective_object = objectiveObject;
				m_objective_container.Activate();
			}
		}
	}

	public void SetProgressiveView(DBData.PetQuest petQuest, ProgressiveQuest progressiveQuest)
	{
		// Progress is a fraction: progression 3 against a target of 10 at this difficulty gives
		// 0.3 and the text "3/10", both formatted by NumberFormatter.
		m_progressBar.value = (float)petQuest.Progression / (float)progressiveQuest.Values[(int)petQuest.Difficulty];
		m_progressText.text = NumberFormatter.ToFormattedString(petQuest.Progression, true) + "/" + NumberFormatter.ToFormattedString(progressiveQuest.Values[(int)petQuest.Difficulty], true);
	}

	public void SetInstantView(DBData.PetQuest petQuest, InstantQuest instantQuest)
	{
		m_progressBar.value = (float)petQuest.Progression / (float)instantQuest.Steps[(int)petQuest.Difficulty];
		m_progressText.text = NumberFormatter.ToFormattedString(petQuest.Progression, true) + "/" + NumberFormatter.ToFormattedString(instantQuest.Steps[(int)petQuest.Difficulty], true);
	}

	public void UpdateButton()
	{
		SetupButton(buttonQuestState);
	}

	void SetupButton(QuestStates state)
    {
		// The state is stored before any check, so UpdateButton can replay it. Outside
		// GAMEPLAY_DEFAULT the right panel is always hidden. Locked leaves the panel untouched,
		// since SetLockedSlot hides it itself.
		buttonQuestState = state;
		if(app.gameStatus != GameStatus.GAMEPLAY_DEFAULT)
			m_pnlRight.SetActive(false);
		else if(state == QuestStates.Completed)
		{
			m_pnlRight.SetActive(true);
			m_title.text = Localization.Instance.GetText("m_title_completed");
			m_skeletonAnimation.Initialize(false);
			m_skeletonAnimation.Update (0);
			ShowClaimButton();
		}
		else if(state == QuestStates.Locked)
		{

		}
		else
		{
			m_pnlRight.SetActive(true);
			// The skip button is offered only while the user has watched fewer ads than
			// PetQuestAdsMaxAmount and a video is loaded. Otherwise the whole right panel is
			// hidden.
			if(app.model.UserModel.UserQuests.AdsAmountWatched < app.serverJsonManager.GetIntField("PetQuestAdsMaxAmount") && AdsPlugin.Instance.VideoLoaded())
			{
				ShowSkipButton();
			}
			else
			{
				DisableButtons();
			}
		}
	}

	void SetupEmoji(QuestStates state)
    {
        // Each emoji animation starts after a random delay of 0.1 to 1 second, which staggers
        // slots shown together.
        float minRangeRandom = .1f;
		float maxRangeRandom = 1.0f;

		float randomTime = UnityEngine.Random.Range(minRangeRandom, maxRangeRandom);
		if(state == QuestStates.Completed)
		{
			app.controller.questController.ExecuteDelayed(() =>
				{
					m_skeletonAnimation.AnimationState.SetAnimation(0, "mission_complete", true);
				}, randomTime);
		}
		else if(state == QuestStates.Empty)
		{
			app.controller.questController.ExecuteDelayed(() =>
				{
					m_skeletonAnimation.AnimationState.SetAnimation(0, "mission_cooldown", true);
				}, randomTime);
		}
		else if(state == QuestStates.Locked)
		{
			app.controller.questController.ExecuteDelayed(() =>
				{
					m_skeletonAnimation.AnimationState.SetAnimation(0, "locked", true);
				}, randomTime);
		}
		else
		{
			// Other states queue "mission_go" after the current animation on track 0 instead of
			// replacing it.
			app.controller.questController.ExecuteDelayed(() =>
				{
					m_skeletonAnimation.AnimationState.AddAnimation(0, "mission_go", true, 0f);
				}, randomTime);
		}
	}

	void VideoFailed(int code)
	{
		
		app.hudManager.popUpsHandler.petQuestsPopup.SetupAllButtons();

		// Codes 30 and 32 hide the right panel, and 31 shows the video error and brings the skip
		// button back. Any other code only triggers the popup's SetupAllButtons call above.
		if(code == 32 || code == 30)
		{
			DisableButtons();
		}
		else if(code == 31)
		{
			app.view.rewardVideoView.ShowError(code);
			ShowSkipButton();
		}
	}

	void DisableButtons()
	{
		m_pnlRight.SetActive(false);
	}

	void ShowSkipButton()
	{
		m_buttonSkip.gameObject.SetActive(true);
		SetSkipButtonInteractable(true);
		m_buttonClaim.SetActive(false);
	}

	void ShowClaimButton()
	{
		m_buttonSkip.gameObject.SetActive(false);
		m_buttonClaim.SetActive(true);
	}

	public void SetSkipButtonInteractable(bool interactable)
	{
		m_buttonSkip.interactable = interactable;
	}

    public void PurchaseNewQuest()
    {
        // A skip costs a fixed 10 gems. Gems are removed only when CanBuy reports true; otherwise
        // the out-of-gems store popup opens.
        float skipPrice = 10f;


		InventoryManager.instance.CanBuy(DBData.UserResourcesKey.Gems, skipPrice, DActionExtension.addAction<bool>(this, (bool canBuy) => 
			{
				if(canBuy)
				{
					InventoryManager.instance.RemoveResource(DBData.UserResourcesKey.Gems, skipPrice, DActionExtension.addAction<DBData.UserResources>(this, (DBData.UserResources usrResources) => 
						{
                            // The Mission event is logged only when an entry exists. quest may
                            // still be null, and then the objective is logged as "empty".
                            DBData.PetQuest petQuest = app.model.UserModel.UserQuests.PetQuestList[m_petType];
                            IQuest quest = null;
                            if(petQuest != null)
                            {
                                quest = app.model.QuestsModel.QuestList.Find(q => q.Id.Equals(petQuest.Id));
                                
                                AnalyticsPlugin.LogEvent("Mission", new Dictionary<string, string>() 
                                    {
                                        {"Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                                        {"Level", ((int)petQuest.Difficulty).ToString() },
                                        {"Objective", quest != null ? quest.Objective.ToString() : "empty"},
                                        {"ID", petQuest.Id},
                                        {"Status", "Skipped_Gems"},
                                    });
                            }

                            AnalyticsPlugin.LogEvent("Resource_Spend", new Dictionary<string, string>() 
                                {
                                    {"Purchases_Total", app.model.UserModel.Analytics.PurchasesTotal.ToString() },
                                    {"Wallet_Shields", usrResources[DBData.UserResourcesKey.Shields].ToString() },
                                    {"Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                                    {"Resource", DBData.UserResourcesKey.Gems.ToString()},
                                    {"Resource_Value", skipPrice.ToString()},
                                    {"Item", "null"},
                                    {"Resource_Purchased", "SkipQuest"},
                                    {"Resource_Purchased_Value", m_petType.ToString() },
                                });
							// The new quest is shuffled without the ads flag, so SetupQuest sets
							// the button in the usual way.
							GetNewQuest(false);
						}), null, true);
				}
				else
				{
					app.hudManager.popUpsHandler.storePopup.OpenOutOfGems(() => {});
				}
			}));
    }
	
	public void VideoSkipQuest()
	{
		// Every skip button in the popup is disabled before the video plays. On failure
		// VideoFailed calls the popup's SetupAllButtons.
		app.hudManager.popUpsHandler.petQuestsPopup.DisableAllSkips();
        
		AdsPlugin.Instance.VideoReward(true, () => 
            {
                DBData.PetQuest petQuest = app.model.UserModel.UserQuests.PetQuestList[m_petType];
                IQuest quest = null;
                if(petQuest != null)
                {
                    quest = app.model.QuestsModel.QuestList.Find(q => q.Id.Equals(petQuest.Id));
                    
                    AnalyticsPlugin.LogEvent("Mission", new Dictionary<string, string>() 
                        {
                            {"Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                            {"Level", ((int)petQuest.Difficulty).ToString() },
                            {"Objective", quest != null ? quest.Objective.ToString() : "empty"},
                            {"ID", petQuest.Id},
                            {"Status", "Skipped_Video"},
                        });
                }
                
				// adsSkipped true passes through ShuffleNewPetQuest and FillQuestData to
				// SetupQuest, which then notifies the popup instead of setting the button.
				GetNewQuest(true); 
            }, VideoFailed
        );	
    }

    public void GetNewQuest(bool adsSkipped)
	{
		// Stops any countdown, hides the panel, plays the hide trigger and sets the looping
		// "mission_swap" emoji before the new quest is shuffled.
		m_timer.StopTimer();
		DisableButtons();
		ShowHideQuest(false);

		m_skeletonAnimation.AnimationState.SetAnimation(0, "mission_swap", true);
		m_skeletonAnimation.Initialize(false);
		m_skeletonAnimation.AnimationState.Update(0);

		app.controller.questController.ShuffleNewPetQuest(m_petType, adsSkipped, () =>
            {
		        // The delay is the length of the slot animator's current state, read when the
		        // shuffle callback runs. After it, the slot is refilled with animateQuest true.
		        app.controller.questController.ExecuteDelayed(() =>
		            {
		                FillQuestData(m_petType, true, adsSkipped);
		            }, m_animator.GetCurrentAnimatorStateInfo(0).length);
		    });
	}

	public void ClaimChest()
	{

		// Lateral menus are reset and the quest is hidden before the claim request.
		app.hudManager.screenNavigationHandler.ResetLateralMenus(false);
		ShowHideQuest (false);

		m_skeletonAnimation.Initialize(false);
		m_skeletonAnimation.Update (0);

		app.controller.questController.ClaimQuest(m_petType, () => 
			{
				
				DBData.PetQuest petQuest = app.model.UserModel.UserQuests.PetQuestList[m_petType];
                IQuest quest = null;
                if(petQuest != null)
                {
                    quest = app.model.QuestsModel.QuestList.Find(q => q.Id.Equals(petQuest.Id));
                    
                    AnalyticsPlugin.LogEvent("Mission", new Dictionary<string, string>() 
                        {
                            {"Island_Progression", (IslandUtils.PlayerIslandCompletedPercentage() * 100f).ToString() },
                            {"Level", ((int)petQuest.Difficulty).ToString() },
                            {"Objective", quest != null ? quest.Objective.ToString() : "empty"},
                            {"ID", petQuest.Id},
                            {"Status", "Claim"},
                        });
                }

                // The chest level is the last index whose Pet_Chest_Levels threshold is at or
                // below the pet's level. With thresholds [1,5,10] and level 7 that gives 1. A
                // level below every threshold keeps 0.
                int petLevel = app.model.UserModel.pets.Find(p => p.PetType.Equals(m_petType)).Level;
                List<JSONObject> chestLevels = app.serverJsonManager.GetJSONObject("Pet_Chest_Levels").GetField(m_petType.ToString()).list;
				int chestLevel = 0;

				for(int i = 0; i < chestLevels.Count; i++)
				{
					if(petLevel >= chestLevels[i].n )
					{
						chestLevel = i;
					}
				}

				PetChest petChest = new PetChest (m_petType, chestLevel);
				// PetCard.PetType is set to this pet before the chest popup opens.
				PetCard.PetType = m_petType;



				// The slot is refilled with animation before the chest popup opens.
				// CheckQuestStatus(false) runs only in the popup's callback.
				FillQuestData(m_petType, true, false);

				app.hudManager.popUpsHandler.chestPopUp.ActivatePopupPet(petChest, () =>
					{

						app.controller.questController.CheckQuestStatus(false);	
					} );
			});
    }
    #endregion
}
