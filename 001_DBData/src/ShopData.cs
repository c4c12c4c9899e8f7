/*
 * Builds shop entries from server JSON sections fetched through serverJsonManager. LoadItem
 * dispatches on the id: "UR_" ids are parsed from the id string itself, and other ids go to the
 * first of the IAI, IAP and Subscriptions sections that contains them; unmatched ids give null.
 * Bundles, rewards and tiered items are loaded separately by id from their own sections. Fields of
 * the nested types are set only inside these loaders, which can reach the private fields because
 * the types are nested in ShopData.
 */
using UnityEngine;
using System.Collections.Generic;
using DBData;

public class ShopData
{
    public enum ItemKind
    {
        IAP,
        IAI,
        RESOURCE,
		BUNDLE,
        REWARD,
        SUBSCRIPTION,
        CHEST
    }

	private string id;
	private ItemKind m_type;
	private int m_value;
    private double m_price;
    private UserResourcesKey m_priceResource;
    private int m_bonusValue;
    private string m_bannerText;

	public string ID { get { return id; } }
	public ItemKind Type { get { return m_type; } }
    /// <summary>
    /// The integer amount is exposed as a double.
    /// </summary>
    public double Value { get { return m_value; } }
    public double Price {  get { return m_price; } }
    public UserResourcesKey PriceResource { get { return m_priceResource; } }
    public int BonusValue { get { return m_bonusValue; } }
    public string BannerText { get { return m_bannerText; } }

    public class ShopItem : ShopData
	{
		private UserResourcesKey m_valueResource;

		public UserResourcesKey ValueResource { get { return m_valueResource; } }

		public static ShopItem LoadUserResourceItem (string itemId)
		{
			// Expects at least three underscore-separated parts, e.g. "UR_Cash_500" gives id
			// "UR_Cash", value 500 and resource Cash.
			var tokens = itemId.Split ('_');

			// The second part must exactly match a UserResourcesKey name, otherwise null is
			// returned.
			if (System.Enum.IsDefined (typeof (UserResourcesKey), tokens [1])) {
				return new ShopItem {
					id = tokens [0] + "_" + tokens [1],
					m_type = ItemKind.RESOURCE,
					m_value = int.Parse (tokens [2]),
					m_valueResource = (UserResourcesKey)System.Enum.Parse (typeof (UserResourcesKey), tokens [1])
				};
			}
			return null;
		}

		public static ShopItem LoadFromObject (string itemId, ItemKind type, JSONObject jsonObject)
		{
			ShopItem shopItem = new ShopItem ();
			
			shopItem.id = itemId;
			shopItem.m_type = type;

			// The amount and its resource are read only together; when "value" is present,
			// "valueResource" must also be present.
			if (jsonObject.HasField ("value")) {
				shopItem.m_value = (int)jsonObject.GetField ("value").n;
				shopItem.m_valueResource = (UserResourcesKey)System.Enum.Parse (typeof (UserResourcesKey), jsonObject.GetField ("valueResource").str);
			}

			// Reward entries skip price, banner and bonus, which keep their defaults.
			if (type != ItemKind.REWARD) {
				shopItem.m_price = jsonObject.HasField ("price") ? jsonObject.GetField ("price").n : 0.0;
                shopItem.m_bannerText = jsonObject.HasField("bannerText") ? jsonObject.GetField("bannerText").str : string.Empty;
				shopItem.m_bonusValue = jsonObject.HasField ("bonusValue") ? (int)jsonObject.GetField ("bonusValue").n : 0;
			}

            if (type == ItemKind.IAI)
            {
                // IAI prices default to Cash when no price resource is given.
                shopItem.m_priceResource = jsonObject.HasField("priceResource") ? (UserResourcesKey)System.Enum.Parse(typeof(UserResourcesKey), jsonObject.GetField("priceResource").str) : UserResourcesKey.Cash;
            }

			return shopItem;
		}
	}

    public class SubscriptionShopItem : ShopData
    {
        private DBData.SubscriptionTypes m_valueResource;

        public DBData.SubscriptionTypes ValueResource { get { return m_valueResource; } }

        public static SubscriptionShopItem LoadSubscriptionItem(string itemId)
        {
            SubscriptionShopItem result = new SubscriptionShopItem();
            JSONObject subsJson = MVCApplication.instance.serverJsonManager.GetJSONObject("Subscriptions", null);
            // The id is looked up in the Subscriptions section; "days" becomes the item's value.
            var subscriptionReference = subsJson.GetField(itemId);

            result.id = itemId;
            result.m_type = ItemKind.SUBSCRIPTION;
            result.m_value = (int)subscriptionReference.GetField("days").n;
            // The subscription type defaults to VIP when the field is absent.
            result.m_valueResource = subscriptionReference.HasField("subscriptionType") ? (DBData.SubscriptionTypes)(System.Enum.Parse(typeof (DBData.SubscriptionTypes), subscriptionReference.GetField("subscriptionType").str)) : DBData.SubscriptionTypes.VIP;
            result.m_price = subscriptionReference.HasField("price") ? (int)subscriptionReference.GetField("price").n : 0;

            return result;
        }
    }

	public struct BundleItem
	{
		public ItemKind Kind;
		public string Id;

		public List<string> Items;
		public double Price;
		public double Discount;
		public int Version;

		public static BundleItem Load(string id)
		{	
			JSONObject jsonObject = MVCApplication.instance.serverJsonManager.GetJSONObject("Bundles", null).GetField(id);
			// Kind is parsed from the "type" string by enum name, and the item ids are copied as
			// strings.
			return new BundleItem {
				Kind = (ItemKind)System.Enum.Parse(typeof (ItemKind), jsonObject.GetField("type").str),
				Id = id,
				Price = jsonObject.GetField("price").n,
				Discount = jsonObject.GetField("discount").n,
				Items = jsonObject.GetField("items").list.ConvertAll<string>(delegate (JSONObject obj)
				{
					return obj.str;        
				})
			};
		}
	}

    public struct RewardItem
    {
        public string Id;

        public List<string> Items;

        public static RewardItem Load(string id)
        {
            // The Rewards entry for this id must contain an "items" list.
            JSONObject jsonObject = MVCApplication.instance.serverJsonManager.GetJSONObject("Rewards", null).GetField(id);
            return new RewardItem
            {
                Id = id,
                Items = jsonObject.GetField("items").list.ConvertAll<string>(delegate (JSONObject obj)
                {
                    return obj.str;
                })
            };
        }
    }

	public class TieredItem
	{
		public string Id { get; private set; }
		public ItemKind Type { get; private set; }

		public List<string> Items { get; private set; }
		public List<int> Amount { get; private set; }

		public double ResetTime { get; private set; }

		public static TieredItem Load(string id)
		{
			// Reads the reset time, kind, item ids and integer amounts from the TieredShopItems
			// entry.
			JSONObject jsonObject = MVCApplication.instance.serverJsonManager.GetJSONObject("TieredShopItems", null).GetField(id);
			return new TieredItem
			{
				Id = id,
				ResetTime = jsonObject.GetField("resetTime").n,
				Type = (ItemKind)System.Enum.Parse(typeof(ItemKind), jsonObject.GetField("type").str),
				Items = jsonObject.GetField("items").list.ConvertAll<string>(delegate (JSONObject obj)
						{
							return obj.str;        
						}),
				Amount = jsonObject.GetField("amount").list.ConvertAll<int>(delegate (JSONObject obj)
						{
							return (int)obj.n;        
						})
			};
		}
	}



	public static ShopData LoadItem(string itemId)
	{
		MVCApplication app = MVCApplication.instance;

		// The prefix check comes before any JSON lookup, so "UR_" ids never reach the IAI, IAP or
		// Subscriptions sections.
		if (itemId.StartsWith ("UR_")) {
			return ShopItem.LoadUserResourceItem (itemId);
		}
		
        // The order IAI, IAP, Subscriptions decides which section wins when an id appears in more
        // than one.
        if (app.serverJsonManager.GetJSONObject ("IAI", null).HasField (itemId)) {
            return ShopItem.LoadFromObject (itemId, ItemKind.IAI, app.serverJsonManager.GetJSONObject ("IAI", null).GetField (itemId));
        }
        if (app.serverJsonManager.GetJSONObject ("IAP", null).HasField (itemId)) {
            return ShopItem.LoadFromObject (itemId, ItemKind.IAP, app.serverJsonManager.GetJSONObject ("IAP", null).GetField (itemId));
        }
        if (app.serverJsonManager.GetJSONObject("Subscriptions", null).HasField(itemId))
        {
            return SubscriptionShopItem.LoadSubscriptionItem(itemId);
        }
        return null;
	}
}
