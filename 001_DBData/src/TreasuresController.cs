/*
 * Drives chests and keys during gameplay, reacting to in-game-play notifications. Once spending
 * passes a threshold, chests are awarded from a configured drop cycle. Opening a chest picks
 * cards, turns them into resources, logs analytics and saves through UserDB or the inventory, then
 * hands the cards to the chest popup via "get.chest.content". A one-second timer accumulates time
 * toward crafted keys and drives the key HUD and notification flag; collecting keys moves them to
 * the wallet behind flying key objects. ConfigJsonReady runs on "start.one" and fills the drop
 * cycle, loot tables and index values that the chest steps read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DBData;
using Firebase.Analytics;

public partial class TreasuresController : InGamePlayNotifiable
{
    /// <summary>
    /// Event name prefix: the chest type is appended, and the action constants below fill its
    /// Action parameter.
    /// </summary>
    public const string EVENT_FIND = "Find_Chest_";
    public const string ACTION_OPEN = "Open";
    public const string ACTION_DISCARD = "Discard";
    public const string ACTION_STORE = "Store";

    public int controllerPriorityOrder = 0;
    public List<InGamePlayNotifiable> inGameplayControllers = new List<InGamePlayNotifiable>();

	TimerRoutine _keycounter;
	/// <summary>
	/// Created lazily on first use, so a single timer component is added to this object and reused
	/// by every later SetupKeyTimer call.
	/// </summary>
	TimerRoutine keyCounter
	{
		get
		{
			if (_keycounter == null) _keycounter = gameObject.AddComponent<TimerRoutine>();
			return _keycounter;
		}
	}
	/// <summary>
	/// Handles of delayed key spawns, kept so DestroyKeysRoutines can stop them.
	/// </summary>
	public List<Coroutine> keysRoutine = new List<Coroutine>();	

	public override void MVCStart()
	{
	}

	public override void OnInGamePlayNotification(string action, UnityEngine.Object target, params object[] data)
	{
		switch (action)
		{
		case "start.one":
			ConfigJsonReady(app.serverJsonManager);
			break;
		case "start.two":		
			SetupKeyTimer();
			break;
		case "collect.key":
			CollectKey();
			break;
		case "remove.funds":
			CheckFunds();	
			break;
		case "open.chest":			
			IChest openChest = (IChest)data[0];
			int keysPrice = (int)data[1];
			int gemPrice = (int)data[2];
			// Only paid openings are logged as Open, and not while the popup is showing the
			// treasure screen.
			if (keysPrice > 0 || gemPrice > 0)
			{
				if (!app.hudManager.popUpsHandler.chestPopUp.isTreasureScreen)
				{
					FirebaseAnalytics.LogEvent (EVENT_FIND + openChest.chestType, new Firebase.Analytics.Parameter ("Action", ACTION_OPEN));
				}
			}
			GetChestContent(openChest, keysPrice, gemPrice);			
			if (app.hudManager.treasureHUDHandler.isActiveAndEnabled) app.hudManager.treasureHUDHandler.UpdateAllTexts();
			break;
		case "open.chest.later":
			IChest saveChest = (IChest)data[0];
			// Logs Discard when the wallet already holds more of this chest type than the maximum,
			// otherwise Store; the wallet is not changed here.
			if(app.model.TreasuresModel.ChestsWallet[(int)saveChest.chestType] > GetChestUtils.GetMaxAmountChest())
			{
				FirebaseAnalytics.LogEvent (EVENT_FIND + saveChest.chestType, new Firebase.Analytics.Parameter ("Action", ACTION_DISCARD));
			}
			else
			{
				FirebaseAnalytics.LogEvent (EVENT_FIND + saveChest.chestType, new Firebase.Analytics.Parameter ("Action", ACTION_STORE));
			}
			break;
		case "open.chest.later.treasure.screen":
			break;
		case "win.chest":			
			List<IChest> _chestsWon = (List<IChest>)data[0];
			// Touches and gestures are re-enabled before the popup opens, so the player can
			// interact with it.
			app.hudManager.interactionManager.EnableAllTouches();
			app.hudManager.interactionManager.EnableGestures();
			app.hudManager.popUpsHandler.chestPopUp.ActivatePopUp(_chestsWon);
			break;
		case "win.chest.from.treasure.screen":
			WinChestFromTreasureScreen(data);
			break;
		case "check.island.complete":
			app.controller.IslandController.StartIslandCompleteSequence();
			break;
		// Raised by GetChestContent itself once the cards are picked.
		case "get.chest.content":
			app.hudManager.popUpsHandler.chestPopUp.SetCardsToReceive((Dictionary<CardRarity, List<Card>>)data[0]);
			app.hudManager.popUpsHandler.chestPopUp.SetCardsToReceive((Dictionary<CardRarity, List<Card>>)data[0]);
			break;
		case "win.card":
			break;
		case "start.key.counter":
			SetupKeyTimer();
			break;
		case "back.attack":
			SetupKeyTimer();
			break;
		case "back.steal":
			SetupKeyTimer();
			break;
		case "move.roulette.in":
			SetupKeyTimer();
			break;
		case "end.one":
			break;
		case "end.two":
			break;
		default:
			break;
		}
	}

	private void WinChestFromTreasureScreen(object[] data)
	{
		app.hudManager.popUpsHandler.chestPopUp.ActivatePopupOnTreasureScreen((List<IChest>)data[0], () => 
		{
			app.hudManager.treasureHUDHandler.gameObject.Activate();
			app.hudManager.treasureHUDHandler.UpdateAllTexts();
		});
	}

	private void GetChestContent(IChest chest, int keysPrice, int gemPrice)
	{
		// The total is counted from the picked cards before the single-time swaps below alter
		// them.
		Dictionary<CardRarity, List<Card>> _wonCards = CardUtils.PickupCards(chest);
		int _numberOfCardsPossibleToWin = 0;
		foreach (var cardRarity in _wonCards.Keys)
		{			
			_numberOfCardsPossibleToWin += _wonCards[cardRarity].Count;
		}			
		// The first paid wooden chest and the first mystery-screen chest each swap one card for a
		// configured one, once per user.
		CheckSingleTimeChest(SingleTimeChest.FirstWooden, (keysPrice > 0 || gemPrice > 0) && chest.chestType == Chest.Wood, ref _wonCards);
		CheckSingleTimeChest(SingleTimeChest.FirstSecret, app.hudManager.popUpsHandler.chestPopUp.isMysteryScreen, ref _wonCards);
		UserResources resources = GetResourcesFromCards(_wonCards);
        if (resources.ContainsKey(UserResourcesKey.CPowerShot))
        {
            FirebaseAnalytics.LogEvent("Powerup_Found_PowerShot", new Parameter("Source", chest.chestType.ToString()));
        }
        if (resources.ContainsKey(UserResourcesKey.CEasySteal))
        {
            FirebaseAnalytics.LogEvent("Powerup_Found_EasySteal", new Parameter("Source", chest.chestType.ToString()));
        }
        if (resources.ContainsKey(UserResourcesKey.CRouletteUpgrade))
        {
            FirebaseAnalytics.LogEvent("Powerup_Found_Upgrade", new Parameter("Source", chest.chestType.ToString()));
        }
        if (resources.ContainsKey(UserResourcesKey.Cash))
        {
            FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency,
                new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, "Coins"),
                new Parameter(FirebaseAnalytics.ParameterValue, resources[UserResourcesKey.Cash]),
                new Parameter(FirebaseAnalytics.ParameterItemName, chest.chestType.ToString() + "Chest"));
        }

        // One Resource_Earn event is sent for each resource with a positive total.
        foreach (UserResourcesKey key in resources.Keys)
        {
            if (resources[key] > 0)
            {
                AnalyticsPlugin.LogEvent("Resource_Earn",
                    new Dictionary<string, string>()
                    {
                        {"Resource", key.ToString() },
                        {"Resource_Value", resources[key].ToString() },
                        {"Source", "Chest_" + chest.chestType.ToString() }
                    });
            }
        }

        // The keys price is written as a negative Keys amount (a price of 2 becomes -2) after the
        // analytics loops, so the cost never appears as earned; a gem-only price writes 0.
        if (keysPrice > 0 || gemPrice > 0)
        {
            resources[UserResourcesKey.Keys] = keysPrice > 0 ? -keysPrice : 0;
            if (chest is RegularChest) UserDB.OpenRegularChest(resources, chest as RegularChest,
                (UserResources usrResources, Treasures treasures) =>
                {
                    app.model.TreasuresModel.LoadModel(treasures);
                    OpenChestCallback (usrResources);
                    // Cash from the chest is also added to the user's analytics under
                    // EarnedCoinsOnIslandFromTreasure; the long dictionary is sent empty.
                    if (resources.ContainsKey(UserResourcesKey.Cash))
                    {
                        Dictionary<string, double> DictionaryLong = new Dictionary<string, double>();
                        Dictionary<string, double> DictionaryDouble = new Dictionary<string, double>();
                        DictionaryDouble.Add("EarnedCoinsOnIslandFromTreasure", resources[UserResourcesKey.Cash]);
                        UserDB.SetAnalytics(DictionaryLong, DictionaryDouble, delegate (Analytics analytics) 
                        {
                            app.model.UserModel.Analytics = analytics;
                        });
                    }
                });
        }
        else if (chest is OldChest) UserDB.OpenChest(resources, chest as OldChest, 0, OpenChestCallback);
        else InventoryManager.instance.AddResources(resources, false, OpenChestCallback);
        // These run immediately and do not wait for the save callbacks above.
        app.hudManager.popUpsHandler.chestPopUp.SetTotalCardsToReceive(_numberOfCardsPossibleToWin);
        app.InGamePlayNotify("get.chest.content", null, new object[]{ _wonCards });
    }

    /// <summary>
    /// Copies the saved resources into local state, syncs the roulette's spin count and, on the
    /// mystery screen, moves on to the next island.
    /// </summary>
    private void OpenChestCallback(UserResources userResources) {
        InventoryManager.instance.UpdateAllLocalResources(userResources, false);
        app.model.RouletteModel.spinsLeft = (int)userResources[UserResourcesKey.Spins];
        if (app.hudManager.treasureHUDHandler.isActiveAndEnabled) app.hudManager.treasureHUDHandler.UpdateAllTexts();
        app.view.rouletteView.UpdateSpinsValueHUD(false);
        if (app.hudManager.popUpsHandler.chestPopUp.isMysteryScreen) app.InGamePlayNotify("go.next.island");
    }

	public bool CheckSingleTimeChest(SingleTimeChest singleChestKey, bool condition, ref Dictionary<CardRarity, List<Card>> _wonCards)
    {
        // Returns false when the condition fails or the chest was already claimed. It returns true
        // even when the configured card type is not a CardRarity name, in which case nothing is
        // swapped. The claim is recorded locally only in the server callback.
        if (!condition || app.model.UserModel.SingleTimeChests.Contains(singleChestKey)) return false;
        string _cardType = app.serverJsonManager.GetDicionaryOfJSONObject("Single_Time_Chest", null)[singleChestKey.ToString()].GetField("cardType").str;
        string _cardKey = app.serverJsonManager.GetDicionaryOfJSONObject("Single_Time_Chest", null)[singleChestKey.ToString()].GetField("cardKey").str;

        if (Enum.IsDefined(typeof(CardRarity), _cardType))
        {
            SwitchOneCardCardTo((CardRarity)Enum.Parse(typeof(CardRarity), _cardType), _cardKey, ref _wonCards);
            UserDB.UpdateSingleTimeChest(singleChestKey, delegate {
                app.model.UserModel.SingleTimeChests.Add(singleChestKey);
            });          
        }        
        return true;        
    }

	public void SwitchOneCardCardTo(CardRarity cardRarity, string cardName, ref Dictionary<CardRarity, List<Card>> _wonCards)
	{		
		// Walks down from the target rarity's integer value to 0 and removes the first card of the
		// first rarity present. For example, with target 2 and cards only at 0 and 3, it removes
		// from 0. It then adds the named card under the target rarity, creating that list if
		// needed.
		for (int cardRarityInt = (int)cardRarity; cardRarityInt >= 0; cardRarityInt--)
		{
			if (_wonCards.ContainsKey((CardRarity)cardRarityInt))
			{
				_wonCards[(CardRarity)cardRarityInt].RemoveAt(0);
				break;
			}
		}
		if (!_wonCards.ContainsKey(cardRarity)) _wonCards.Add(cardRarity, new List<Card>());	
		_wonCards[cardRarity].Add(CardUtils.GetSingleCard(cardRarity, cardName));
	}

    public UserResources GetResourcesFromCards(Dictionary<CardRarity, List<Card>> cards)
    {
        // Sums card values per resource key; for example, two cards worth 50 and 30 of the same
        // resource give 80.
        UserResources resources = new UserResources();

		foreach (CardRarity cardType in cards.Keys)
		{
			for (int i = 0; i < cards[cardType].Count; i++)
			{
				UserResourcesKey key = cards[cardType][i].GetResource();
				if (!resources.ContainsKey(key)) resources[key] = 0;
				resources[key] += cards[cardType][i].value;
			}
		}

        return resources;
    }
	 
	#region KEY_AND_CHEST_FUND_FUNCTIONS-------------------------------------------------

	private void CheckFunds()
	{
		// Nothing happens before the default gameplay status is reached.
		if (app.gameStatus < GameStatus.GAMEPLAY_DEFAULT) return;
		// The threshold rises per island. For example, with an index value of 100, an increase of
		// 20 and island 3, it is 160; spending 400 then earns floor(400/160) = 2 chests, and 80
		// carries over.
		double _chestIndexValue = app.model.TreasuresModel.ChestIndexValue + app.model.TreasuresModel.IndexIncreasePerIsland * app.model.IslandsModel.PlayerIsland.IslandNumber;
		if (app.model.TreasuresModel.MoneySpent >= _chestIndexValue)
		{
			int numberOfChestsWallDrop = Mathf.FloorToInt((float)app.model.TreasuresModel.MoneySpent / (float)_chestIndexValue);
			double moneySpentLeft = app.model.TreasuresModel.MoneySpent - numberOfChestsWallDrop * _chestIndexValue;

			int _current_chest_index = app.model.TreasuresModel.CurrentChestIndex;
			List<IChest> _chestsWon = new List<IChest>();

			for (int i = 0; i < numberOfChestsWallDrop; i++)
			{
				// The index moves forward before each pick, so the first chest comes after the
				// stored index, and it wraps to 0 at the end of the cycle.
				_current_chest_index++;
				if (_current_chest_index >= app.model.TreasuresModel.ChestDropCycle.Count) _current_chest_index = 0;
				RegularChest regularChest = new RegularChest(app.model.TreasuresModel.ChestDropCycle[_current_chest_index]);
				_chestsWon.Add(regularChest);
			}

			// After the save, every chest advances two quests (one for its type, one for any
			// chest), then "win.chest" opens the popup.
			UserDB.UpdateRegularChests(moneySpentLeft, _chestsWon, _current_chest_index, delegate(Treasures treasures)	{
				app.model.TreasuresModel.LoadModel(treasures);
				for (int i = 0; i < _chestsWon.Count; i++ ) 
				{
					app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Any, _chestsWon[i].chestType.ToString() + "Chest", 1);
					app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Any, "Chest", 1);
				}
				app.InGamePlayNotify("win.chest", null, new object[]{_chestsWon});
			});
		}
		else app.controller.IslandController.StartIslandCompleteSequence();
	}

	#endregion

	#region JSON_and_OTHER_SETUP_FUNCTIONS-----------------------------------------------

	private void ConfigJsonReady (JSONManager JSONManager) 
	{
		// Config integers are cast directly to Chest values in cycle order.
		List<int> list = JSONManager.GetIntList("Chest_DropCycle");
		app.model.TreasuresModel.ChestDropCycle = new List<Chest>();
		int length = list.Count;
		for (int i = 0; i < length; i++) app.model.TreasuresModel.ChestDropCycle.Add((Chest)list[i]);		

		app.model.TreasuresModel.MaxKeysToClaimBase = JSONManager.GetIntField("Key_MaxToClaim_Base");
		app.model.TreasuresModel.SecondsToCraftKey = JSONManager.GetDoubleField ("Key_SecondsToCraft");
		app.model.TreasuresModel.ChestIndexValue = JSONManager.GetDoubleField ("Chest_IndexValue");

		app.model.TreasuresModel.ChestLoot = new Dictionary<Chest, List<Dictionary<string, float>>>();
		// Loot is loaded only for chest types that have a config field; each entry maps field
		// names to float values.
		foreach (Chest chestType in Enum.GetValues(typeof(Chest)))
		{
			string id = "Chest_Loot_" + chestType;			
			if (JSONManager.HasField(id))
			{
				List<JSONObject> chestList = JSONManager.GetJSONObject(id).list;
				app.model.TreasuresModel.ChestLoot[chestType] = new List<Dictionary<string, float>>();
				for (int i = 0; i < chestList.Count; i++) 
				{
					Dictionary<string, float> temporary = new Dictionary<string, float>();
					for (int j = 0; j < chestList[i].Count; j++) 
					{
						string key = chestList[i].keys[j];
						temporary.Add(key, chestList[i].GetField(key).f);
					}
					app.model.TreasuresModel.ChestLoot[chestType].Add(temporary);
				}
			}
		}

		app.model.TreasuresModel.IndexIncreasePerIsland = JSONManager.GetDoubleField ("Chest_IndexIncreasePerIsland");
	}	

	#endregion

	#region KEY_COLLECT_LOGIC------------------------------------------------------------

	private void InstantiateKey()
	{
		// Each key spawns at the claim button's origin, and its flight coroutine is kept for later
		// stopping.
		KeyMovementBehaviour go = Instantiate(app.inGameObjectReferences.key, app.hudManager.treasureHUDHandler.keyClaimButton);
		go.transform.localPosition = Vector3.zero;
		keysRoutine.Add(go.StartCoroutine());
	}

	/// <summary>
	/// Spawns the claim effect on the key claim button, where the keys start their flight; it is
	/// removed after 3 seconds.
	/// </summary>
	private void InstantiateKeyCollectFX()
	{
		GameObject fx = Instantiate(app.hudManager.treasureHUDHandler.claimKeyFX, app.hudManager.treasureHUDHandler.keyClaimButton);
		fx.transform.localPosition = Vector3.zero;
		Destroy(fx, 3f);
	}

	private void CollectKey()
	{
		if (app.model.TreasuresModel.KeysAvailable > 0)
		{
			// The first key spawns through a zero delay. A second key follows a second later only
			// when at least two keys are available, so at most two keys fly however many are
			// collected.
			this.ExecuteDelayed(()=> InstantiateKey(), 0f);
			InstantiateKeyCollectFX();
			SoundManager.instance.PlaySoundEffect("Play_Claim_Key");
			if (app.model.TreasuresModel.KeysAvailable > 1)
			{
				keysRoutine.Add(this.ExecuteDelayed(()=> {
					InstantiateKey();
					SoundManager.instance.PlaySoundEffect("Play_Claim_Key");
				}, 1.0f));
			}
			app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.DismissKeyButton();
			// The transfer runs after the effects start, so the notification check below sees the
			// updated count.
			TreasuresUtils.TransferKeysFromCollectionToWallet();
		}
		CheckIfCanShowNotification();
        Debug.LogWarning("Collectkey");
		// The timer is restarted after every collection attempt, including when no keys were
		// available.
		SetupKeyTimer();
	}

	public void DestroyKeysRoutines()
	{
		for (int i = 0; i < keysRoutine.Count; i++)
		{
			// Stops the delayed spawns that have not fired yet.
			StopCoroutine(keysRoutine[i]);
			keysRoutine[i] = null;
		}
		keysRoutine.Clear();
		// A key's flight runs on the key itself, so only the key can stop it.
		foreach (KeyMovementBehaviour key in app.hudManager.treasureHUDHandler.keyClaimButton.GetComponentsInChildren<KeyMovementBehaviour>()) key.StopAllCoroutines();
	}

	private void OnApplicationFocus(bool focused)
	{
		// Regaining focus restarts the key timer.
		if (focused) SetupKeyTimer();
	}

	private void SetupKeyTimer()
	{
		// Seconds left before the key limit; when none remain, no timer starts and the limit is
		// marked as passed.
		double maxDifference = app.model.TreasuresModel.TotalSecondsLimit - app.model.TreasuresModel.SecondsToKey;
		if (maxDifference > 0)
		{
			app.hudManager.treasureHUDHandler.ShowTimer();

			// Each tick adds its elapsed time to the key progress, even while the HUD is hidden.
			keyCounter.StartTimer(1.0f, (float elapsedTime) => 
			{	
				app.model.TreasuresModel.SecondsToKey += elapsedTime;
				if (app.hudManager.treasureHUDHandler.isActiveAndEnabled)			
				{
					app.hudManager.treasureHUDHandler.UpdateKeyTimerText();
					app.hudManager.treasureHUDHandler.UpdateKeyToClaimCountText();
					// The claim button is shown once the accumulated seconds reach one key's
					// crafting time.
					if(app.model.TreasuresModel.SecondsToKey >= app.model.TreasuresModel.SecondsToCraftKey) app.hudManager.treasureHUDHandler.ActivateClaimKeyButton();
					else app.hudManager.treasureHUDHandler.DeactivateClaimKeyButton();

					// Whole seconds trigger the turtle animations. With a limit of 3600, progress
					// of 3599.4 gives 3600 - 1 - 3599 = 0 and plays the last-key animation; 1799.x
					// matches the halfway case.
					if (app.model.TreasuresModel.TotalSecondsLimit - 1.0 - (int)app.model.TreasuresModel.SecondsToKey == 0 && app.hudManager.treasureHUDHandler.isActiveAndEnabled) this.ExecuteDelayed(app.hudManager.treasureHUDHandler.PlayTurtleLastKeyDone, 0.3f);
					else if (app.model.TreasuresModel.TotalSecondsLimit/2 - 1.0 - (int)app.model.TreasuresModel.SecondsToKey == 0 && app.hudManager.treasureHUDHandler.isActiveAndEnabled) this.ExecuteDelayed(app.hudManager.treasureHUDHandler.PlayTurtleKeyDone, 0.3f);

					CheckIfCanShowNotification();
				}
				// Set outside the HUD check, so the limit is recorded even while the treasure HUD
				// is hidden.
				if (app.model.TreasuresModel.SecondsToKey >= app.model.TreasuresModel.TotalSecondsLimit) app.model.TreasuresModel.isLimitTimePassed = true;
			});
		}
		else
		{			
            CheckIfCanShowNotification();
            app.model.TreasuresModel.isLimitTimePassed = true;
		}
	}

	void CheckIfCanShowNotification()
	{
		// The main options notification flag follows key availability, and the generic icon is
		// re-evaluated in both cases.
		if(app.model.TreasuresModel.KeysAvailable >= 1)
		{
			app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.ShowKeyButton();
			app.model.InGameplayModel.canNotify [(int)NotificationType.MainOptions] = true;
		}
		else
		{
			app.model.InGameplayModel.canNotify [(int)NotificationType.MainOptions] = false;
		}
        app.hudManager.screenNavigationHandler.mainOptionsHUDHandler.TryToShowGenericNotificationIcon();
	}

	#endregion
	
}
