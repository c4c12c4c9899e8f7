// Stand-in for Unity IAP's UnityEngine.Purchasing.Product, ProductDefinition, ProductMetadata and
// ProductType: a product that the game added to its ConfigurationBuilder.
// The stand-in store has no price list, so every product's price is 0 USD.
using System;
using System.Globalization;

namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		/// <summary>
		/// Only Consumable here; Unity IAP's enum also has NonConsumable and Subscription.
		/// </summary>
		Consumable
	}

	public class ProductDefinition
	{
		public string id { get; private set; }

		public string storeSpecificId { get; private set; }

		public ProductType type { get; private set; }

		public ProductDefinition(string id, string storeSpecificId, ProductType type)
		{
			this.id = id;
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}

	public class ProductMetadata
	{
		public string localizedPriceString { get; private set; }

		public string isoCurrencyCode { get; private set; }

		public decimal localizedPrice { get; private set; }

		public ProductMetadata(string priceString, string currencyCode, decimal localizedPrice)
		{
			localizedPriceString = priceString;
			isoCurrencyCode = currencyCode;
			this.localizedPrice = localizedPrice;
		}
	}

	public class Product
	{
		public ProductDefinition definition { get; private set; }

		public ProductMetadata metadata { get; private set; }

		public bool availableToPurchase { get; private set; }

		public string transactionID { get; internal set; }

		public string receipt { get; internal set; }

		public bool hasReceipt
		{
			get { return !string.IsNullOrEmpty(receipt); }
		}

		internal Product(ProductDefinition definition)
		{
			this.definition = definition;
			decimal price = 0m;
			metadata = new ProductMetadata(price.ToString("C", CultureInfo.GetCultureInfo("en-US")), "USD", price);
			// Every product is purchasable in this stub, whereas Unity IAP sets this from what the
			// store reports for the product.
			availableToPurchase = true;
		}
	}
}
