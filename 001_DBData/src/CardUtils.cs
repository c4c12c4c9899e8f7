/*
 * Loads card definitions and per-subtype drop chances from server JSON into two static caches,
 * then draws random cards for chest rewards. The Cards and CardsChance getters fill both caches on
 * first use. A draw makes two weighted picks through ChoseItem: first a subtype the player's
 * island has unlocked, then a card among that subtype's pickable cards. If the chosen subtype
 * yields nothing, other subtypes are tried. Reward cards from PickupCards are clones of the cached
 * templates, while the other lookups return the cached instances themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardUtils
{
    #region card utilities    
    /// <summary>
    /// Drop weight of a card subtype within one rarity, and the island number the player must reach
    /// before that subtype can be drawn.
    /// </summary>
    public struct CardAvailability
    {
        public int chance;
        public int requiredIsland;
    };

    /// <summary>
    /// Card templates grouped by rarity, then subtype; a rarity with no cards has no entry, while
    /// m_cardChances holds an entry for every CardRarity value.
    /// </summary>
    private static Dictionary<CardRarity, Dictionary<string, List<Card>>> m_cards = new Dictionary<CardRarity, Dictionary<string, List<Card>>>();
    private static Dictionary<CardRarity, Dictionary<string, CardAvailability>> m_cardChances = new Dictionary<CardRarity, Dictionary<string, CardAvailability>>();

    public static Dictionary<CardRarity, Dictionary<string, List<Card>>> Cards
    {
        get
        {
            // If either cache is empty, Initialize runs; each initializer returns early when its
            // own dictionary is already filled, so only the empty one is rebuilt.
            if (m_cards.Count <= 0)
            {
                Initialize();
            }
            return m_cards;
        }
    }

    public static Dictionary<CardRarity, Dictionary<string, CardAvailability>> CardsChance
    {
        get
        {
            if (m_cardChances.Count <= 0)
            {
                Initialize();
            }
            return m_cardChances;
        }
    }

    private static void Initialize()
    {
        InitializeCardChances();
        InitializeCards();
    }

    private static void InitializeCardChances()
    {
        if (m_cardChances.Count > 0)
        {
            return;
        }

        MVCApplication application = MVCApplication.instance;
        // The JSON needs a field named after every CardRarity value, and each subtype under it
        // needs numeric chance and requiredIsland fields, truncated to int.
        JSONObject totalCardJson = application.serverJsonManager.GetJSONObject("Card_Chance_Rarity", null);

        //Initialize chances
        foreach (CardRarity rarity in Enum.GetValues(typeof(CardRarity)))
        {
            JSONObject rarityChance = totalCardJson.GetField(rarity.ToString());
            m_cardChances[rarity] = new Dictionary<string, CardAvailability>();

            List<string> cardTypes = rarityChance.keys;

            for (int i = 0; i < cardTypes.Count; ++i)
            {
                JSONObject card = rarityChance.GetField(cardTypes[i]);

                CardAvailability availability = new CardAvailability();

                availability.chance = (int)card.GetField("chance").n;
                availability.requiredIsland = (int)card.GetField("requiredIsland").n;
                m_cardChances[rarity].Add(cardTypes[i], availability);
            }
        }
    }

    private static void InitializeCards()
    {
        if (m_cards.Count > 0)
        {
            return;
        }

        MVCApplication application = MVCApplication.instance;
        JSONObject totalCardJson = application.serverJsonManager.GetJSONObject("Cards", null);

        // Each top-level key is a card id; the type field selects the factory, and entries with
        // any other type are skipped.
        for (int i = 0; i < totalCardJson.keys.Count; ++i)
        {
            JSONObject card = totalCardJson.GetField(totalCardJson.keys[i]);
            string type = card.GetField("type").str;

            //Actual card creation
            Card spawnCard = null;

            if (type.Equals("PetCard"))
            {
                spawnCard = PetCard.FromJson(card);
            }

            if (type.Equals("ResourceCard"))
            {
                spawnCard = ResourceCard.FromJson(card);
            }

            if (type.Equals("PowerUpCard"))
            {
                spawnCard = PowerUpCard.FromJson(card);
            }

            if (spawnCard != null)
            {
                // The id comes from the JSON key, which is what GetSingleCard and TryToGetCard
                // match on.
                spawnCard.id = totalCardJson.keys[i];

                if (!m_cards.ContainsKey(spawnCard.rarity))
                {
                    m_cards[spawnCard.rarity] = new Dictionary<string, List<Card>>();
                }


                if (!m_cards[spawnCard.rarity].ContainsKey(spawnCard.subType))
                {
                    m_cards[spawnCard.rarity][spawnCard.subType] = new List<Card>();
                }

                m_cards[spawnCard.rarity][spawnCard.subType].Add(spawnCard);
            }
        }
    }

    /// <summary>
    /// TreasuresUtils.GetCards gives a count per rarity, and each count is filled with that many
    /// independent draws; rarities with a count of zero get no entry in the result.
    /// </summary>
    public static Dictionary<CardRarity, List<Card>> PickupCards(IChest fromChest)
    {
        Dictionary<CardRarity, int> cards = TreasuresUtils.GetCards(fromChest);

        //Get total cards
        MVCApplication application = MVCApplication.instance;
        Dictionary<CardRarity, List<Card>> returnCards = new Dictionary<CardRarity, List<Card>>();
        foreach (CardRarity rarity in cards.Keys)
        {
            if (cards[rarity] > 0)
            {
                List<Card> rewardCards = new List<Card>();
                for (int i = 0; i < cards[rarity]; ++i)
                {
                    // Cloning keeps the cached template unshared, so changes to a reward card do
                    // not reach Cards.
                    rewardCards.Add((Card)GetCard(rarity).Clone());
                }
                returnCards.Add(rarity, rewardCards);
            }
        }

        return returnCards;
    }

    /// <summary>
    /// Builds a weight table of the rarity's subtypes that are not excluded and whose
    /// requiredIsland is at most the player's island number, then picks one by weight. Example: on
    /// island 3, a subtype requiring island 4 is left out. With nothing left, the result is an
    /// empty string.
    /// </summary>
    private static string ChooseCardSubType(CardRarity rarity, List<string> excludedSubtypes = null)
    {
        MVCApplication application = MVCApplication.instance;
        int totalChance = 0;
        Dictionary<string, int> canBePickedSubtypes = new Dictionary<string, int>();
        foreach (string subType in CardsChance[rarity].Keys)
        {
            CardAvailability availability = CardsChance[rarity][subType];

            if (excludedSubtypes != null && excludedSubtypes.Contains(subType))
            {
                continue;
            }

            if(availability.requiredIsland <= application.model.IslandsModel.PlayerIsland.IslandNumber)
            {
                canBePickedSubtypes.Add(subType, availability.chance);
                totalChance += availability.chance;
            }
        }

        return ChoseItem(canBePickedSubtypes, totalChance);
    }

    /// <summary>
    /// Each failed subtype is added to the exclusion list, so the loop ends once a card is found or
    /// no subtype remains; in the latter case the result is null.
    /// </summary>
    private static Card GetCard(CardRarity rarity)
    {
        Card card = null;
        string type = string.Empty;
        List<string> alreadyChecked = new List<string>();

        do
        {
            type = ChooseCardSubType(rarity, alreadyChecked);
            if (!string.IsNullOrEmpty(type)) card = TryToGetCard(rarity, type);

            alreadyChecked.Add(type);
        } while (card == null && !string.IsNullOrEmpty(type));

        return card;
    }

    private static Card TryToGetCard(CardRarity cardRarity, string subtype)
    {
        Debug.Log(cardRarity + " : " + subtype);
        // Indexing expects every subtype in this rarity's chance table to have cards in Cards.
        List<Card> cards = Cards[cardRarity][subtype];
        int totalChance = 0;

        Dictionary<string, int> choice = new Dictionary<string, int>();
        // Only cards whose CanBePicked is true enter the pick; if none do, ChoseItem returns an
        // empty id, Find matches nothing and null goes back to GetCard.
        for (int i = 0; i < cards.Count; ++i)
        {
            if (cards[i].CanBePicked())
            {
                choice.Add(cards[i].id, cards[i].chance);
                totalChance += cards[i].chance;
            }
        }

        string cardId = ChoseItem(choice, totalChance);
        return cards.Find(c => c.id.Equals(cardId));
    }
    #endregion

    #region utilities
    /// <summary>
    /// Draws an integer in [0, totalChance) and walks the items, subtracting each weight until the
    /// draw falls inside one. Example: A=30, B=70, total 100, draw 45: 45 is not below 30, so it
    /// becomes 15, which is below 70, giving B. totalChance must be the sum of the weights; an
    /// empty dictionary yields an empty string.
    /// </summary>
    public static string ChoseItem(Dictionary<string, int> itemsToChoose, int totalChance)
    {
        string item = string.Empty;

        int randChance = UnityEngine.Random.Range(0, totalChance);

        foreach (string id in itemsToChoose.Keys)
        {
            if (randChance < itemsToChoose[id])
            {
                item = id;
                break;
            }
            else
            {
                randChance -= itemsToChoose[id];
            }
        }

        return item;
    }

    public static CardRarity GetCardRarityFromchest(IChest chest)
    {
        // Chest types not listed below fall back to Common.
        CardRarity cardRarity = CardRarity.Common;
        switch (chest.chestType)
        {
            case Chest.Wood:
                cardRarity = CardRarity.Common;
                break;

            case Chest.Silver:
                cardRarity = CardRarity.Rare;
                break;

            case Chest.Gold:
                cardRarity = CardRarity.Epic;
                break;

            case Chest.Royal:
                cardRarity = CardRarity.Legendary;
                break;

            case Chest.Pet:
                cardRarity = CardRarity.PetChestCard;
                break;
        }

        return cardRarity;
    }

    /// <summary>
    /// Unlike PickupCards, this returns the cached template rather than a clone, and it may be
    /// null.
    /// </summary>
    public static Card GetExtraCard(IChest chest)
    {
        CardRarity cardRarity = GetCardRarityFromchest(chest);
        return GetCard(cardRarity);
    }

    /// <summary>
    /// Returns the first cached instance with this id across the rarity's subtypes, or null.
    /// </summary>
    public static Card GetSingleCard(CardRarity cardRarity, string cardName)
    {
        foreach (string type in Cards[cardRarity].Keys)
        {
            Card cardObject = Cards[cardRarity][type].Find(c => c.id.Equals(cardName));

            if (cardObject != null)
            {
                return cardObject;
            }            
        }

        return null;
    }

    /// <summary>
    /// Matches requiredIsland exactly, so only cards unlocked at that island are returned, not ones
    /// unlocked earlier.
    /// </summary>
    public static List<Card> GetUnlockedCards(int islandNumber)
    {
        List<Card> cards = new List<Card>();

        foreach (CardRarity rarity in Cards.Keys)
        {
            foreach (string type in Cards[rarity].Keys)
            {
                for(int i = 0; i < Cards[rarity][type].Count; ++i)
                {
                    Card singleCard = Cards[rarity][type][i];

                    if (singleCard is ResourceCard && (singleCard as ResourceCard).requiredIsland == islandNumber)
                    {
                        cards.Add(singleCard);
                    }

                    if (singleCard is PowerUpCard && (singleCard as PowerUpCard).requiredIsland == islandNumber)
                    {
                        cards.Add(singleCard);
                    }
                }
            }
        }

        return cards;
    }

    public static List<Card> GetUnlockedPetCard(PetType petTpe, int petLevel)
    {
        // PetCard.PetType is a static member set before the scan; pet cards then match
        // requiredPetLevel exactly.
        PetCard.PetType = petTpe;
        List<Card> cards = new List<Card>();

        foreach (CardRarity rarity in Cards.Keys)
        {
            foreach (string type in Cards[rarity].Keys)
            {
                for (int i = 0; i < Cards[rarity][type].Count; ++i)
                {
                    Card singleCard = Cards[rarity][type][i];

                    if (singleCard is PetCard && (singleCard as PetCard).requiredPetLevel == petLevel)
                    {
                        cards.Add(singleCard);
                    }
                }
            }
        }

        return cards;
    }

    #endregion
}
