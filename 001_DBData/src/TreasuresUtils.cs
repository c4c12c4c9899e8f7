using System;
using UnityEngine;
using System.Collections.Generic;
using Firebase.Analytics;
using SimpleJSON;

public static class TreasuresUtils
{
    public static MVCApplication app {
        get { return MVCApplication.instance; }
    }

    #region SECONDS
    /// <summary>
    /// Method called by Treasure Model, increase SecondsToKey with offline time or with a value passed by parameter
    /// </summary>
    public static void AddSecondsToKey(double lastTimeInteraction)
    {
        if (lastTimeInteraction == 0) {
            InventoryManager.instance.GetResource(DBData.UserResourcesKey.Keys, (amount) =>
            {
                UserDB.UpdateKeys((int) amount, (int) (app.model.TreasuresModel.SecondsToKey % app.model.TreasuresModel.SecondsToCraftKey), (response) =>
                {
                });
            }, true);
            lastTimeInteraction = DBData.DBUtils.MillisecondsFrom1970(app.serverTime);
        }

        double newSeconds = (DBData.DBUtils.MillisecondsFrom1970(app.serverTime) - lastTimeInteraction) / 1000;
		
		if (app.model.TreasuresModel.SecondsToKey < 0) {
			app.model.TreasuresModel.SecondsToKey = 0;	
		}
			
        app.model.TreasuresModel.SecondsToKey += newSeconds;
        SetKeysNotification();
    }
    #endregion

    public static void TransferKeysFromCollectionToWallet()
    {
        int _keysGained = app.model.TreasuresModel.KeysAvailable;

        double value = app.model.TreasuresModel.SecondsToKey - (app.model.TreasuresModel.SecondsToCraftKey * _keysGained);

        app.model.TreasuresModel.SecondsToKey = value;

		if (app.model.TreasuresModel.SecondsToKey > app.model.TreasuresModel.TotalSecondsLimit)
		{
			app.model.TreasuresModel.SecondsToKey = 0;
		}

        FirebaseAnalytics.LogEvent("Claim_Key", new Parameter[] {
             new Parameter("Amount", (long)_keysGained)
         });

#if UNITY_ANDROID || UNITY_IOS
            AnalyticsPlugin.LogEvent("Resource_Earn", new Dictionary<string, string>{
                { "Resource", DBData.UserResourcesKey.Keys.ToString() },
                { "Resource_Value", _keysGained.ToString() },
                { "Source", "Collect" }
            });
#endif

        InventoryManager.instance.GetResource(DBData.UserResourcesKey.Keys, (amount) =>
        {
            InventoryManager.instance.UpdateLocalResource(DBData.UserResourcesKey.Keys, ((int)amount + _keysGained), true, true);
            app.controller.questController.EventProgress(QuestType.EarnResource, QuestSources.Any, DBData.UserResourcesKey.Keys.ToString(), _keysGained);
            UserDB.UpdateKeys((int)amount + _keysGained, (int)app.model.TreasuresModel.SecondsToKey, null);
        }, false);
        SetKeysNotification();
    }

    /// <summary>
    /// Calculate how many special cards should be added to chests depending on its chances
    /// </summary>
    public static float CalculateSpecialCards(float tries, float chance, int minimum, int max) {
        int cont = minimum;
        int roll = 0;

        for (int i = cont; i < tries; i++) {
            roll = UnityEngine.Random.Range(0, 100);
            if (roll <= chance * 100) 
                cont++;
        }

        if (cont > max)
            cont = max;

        return cont;
    }

    /// <summary>
    /// Get a dict with the distribution of cards contained on a chest by rarity
    /// </summary>
    public static Dictionary<CardRarity, int> GetCards(IChest iChest) {
        float _totalCards = app.model.TreasuresModel.ChestLoot[iChest.chestType][iChest.level]["TotalCards"];
	    Dictionary<CardRarity, int> cards = new Dictionary<CardRarity, int>();

        Array values = Enum.GetValues(typeof(CardRarity));

        foreach (CardRarity cardRarity in values) {
            float min = GetChestUtils.GetMinCardsValueInChest(iChest, cardRarity);
            float max = GetChestUtils.GetMaxCardsValueInChest(iChest, cardRarity);
            float chance = GetChestUtils.GetChanceCardsValueInChest(iChest, cardRarity);

            float cardNumbers = CalculateSpecialCards(max, chance, (int)min, (int)_totalCards);

            cards[cardRarity] = (int) cardNumbers;
            _totalCards -= cardNumbers;
        }

        cards[CardRarity.Common] = (int) _totalCards; // will complete with common cards
        
        return cards;
    }

	public static void PlayCardBackgroundFX(Card card) {
        if (app.inGameObjectReferences.cardBackgroundFXs != null) {
		    UnityEngine.Object.DestroyImmediate(app.inGameObjectReferences.cardBackgroundFXs.gameObject, true);
        }
        string path = "FX/Cards/Resources/FX_CardBack_";
		GameObject _cardBGFX = Asset.Load<GameObject>(path + card.rarity.ToString());
        app.inGameObjectReferences.cardBackgroundFXs = UnityEngine.Object.Instantiate(_cardBGFX, app.hudManager.popUpsHandler.chestPopUp.cardView.transform);
        app.inGameObjectReferences.cardBackgroundFXs.transform.localScale = Vector3.one;
        app.inGameObjectReferences.cardBackgroundFXs.transform.localPosition = Vector3.zero;

        if (card.rarity == CardRarity.Common) {
            app.inGameObjectReferences.cardBackgroundFXs.transform.GetChild(2).gameObject.SetActive(true);
        } else if (card.rarity == CardRarity.Rare) {
            app.inGameObjectReferences.cardBackgroundFXs.transform.GetChild(2).gameObject.SetActive(true);
        } else if (card.rarity == CardRarity.Epic) {
            app.inGameObjectReferences.cardBackgroundFXs.transform.GetChild(2).gameObject.SetActive(true);
        } else if (card.rarity == CardRarity.Legendary) {
            app.inGameObjectReferences.cardBackgroundFXs.transform.GetChild(2).gameObject.SetActive(true);
        }
    }

    public static GameObject ConsumeCardFX(Card card) {
        string path = "FX/Cards/Resources/FX_Card_";
        GameObject card_fx = Asset.Load<GameObject>(path + card.GetEffectName());
        return card_fx;
    }

    public static GameObject ConsumeCardGenericFX() {
        string path = "FX/Cards/Resources/Fx_CardConsume";
        GameObject consume_fx = Asset.Load<GameObject>(path);
        return consume_fx; 
    }

    public static void TurnOffCardBackgroundFX(Card card) {
        app.inGameObjectReferences.cardBackgroundFXs.SetActive(false);    
    }
    
    /// <summary>
    /// Set notifications off Keys
    /// </summary>
    public static void SetKeysNotification()
	{
		string titleNotification = Localization.Instance.GetText("KeysTitleNotification");
        string keyNotification = Localization.Instance.GetText("KeysTextNotification");

        if (app.model.TreasuresModel.KeysAvailable >= app.model.TreasuresModel.MaxKeysToClaimBase)
        {
            LocalNotificationPlugin.CancelNotification(NotificationTypes.Keys, keyNotification);
        }
        else
        {
            int timeToRemind = (int)app.model.TreasuresModel.TotalSecondsLimit - (int)app.model.TreasuresModel.SecondsToKey;
            if (timeToRemind > 0)
			{
				LocalNotificationPlugin.SetupNotification(NotificationTypes.Keys, timeToRemind, titleNotification, keyNotification);
			}
        }
	}
}
