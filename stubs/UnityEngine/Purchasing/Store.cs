// Stand-in for Unity IAP's store side (UnityEngine.Purchasing.UnityPurchasing, IStoreListener,
// IStoreController, ProductCollection, IExtensionProvider, PurchaseEventArgs and the result and
// reason enums). There is no store to pay: initialisation succeeds on a later frame with the
// products that the game added, and every purchase fails as unpaid on a later frame, unless a
// test has set StoreStandIn.PayNextPurchase.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public enum InitializationFailureReason
	{
		NoProductsAvailable
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; private set; }

		internal PurchaseEventArgs(Product purchasedProduct)
		{
			this.purchasedProduct = purchasedProduct;
		}
	}

	public interface IExtensionProvider
	{
	}

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);

		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

		void OnPurchaseFailed(Product i, PurchaseFailureReason p);

		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }

		void InitiatePurchase(Product product);
	}

	public class ProductCollection
	{
		readonly Product[] m_products;

		internal ProductCollection(Product[] products)
		{
			m_products = products;
		}

		public Product[] all
		{
			get { return m_products; }
		}

		public Product WithID(string id)
		{
			return Array.Find(m_products, p => p.definition.id == id);
		}

		public Product WithStoreSpecificID(string id)
		{
			return Array.Find(m_products, p => p.definition.storeSpecificId == id);
		}
	}

	// For tests only: the stand-in's switch that makes its store pay. Not part of Unity IAP.
	public static class StoreStandIn
	{
		// When a test sets this, the next purchase is paid (the store hands the game the product
		// with a receipt through ProcessPurchase) and the switch goes back to false.
		public static bool PayNextPurchase;
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			List<Product> products = new List<Product>();
			foreach (ProductDefinition definition in builder.definitions)
			{
				products.Add(new Product(definition));
			}
			Debug.Log("UnityPurchasing.Initialize: " + products.Count + " products");
			Engine.After(0, delegate ()
			{
				if (products.Count == 0)
				{
					listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				}
				else
				{
					listener.OnInitialized(new StoreController(listener, products.ToArray()), new ExtensionProvider());
				}
			});
		}

		class ExtensionProvider : IExtensionProvider
		{
		}

		class StoreController : IStoreController
		{
			static int s_transactions;

			readonly IStoreListener m_listener;

			public ProductCollection products { get; private set; }

			public StoreController(IStoreListener listener, Product[] products)
			{
				m_listener = listener;
				this.products = new ProductCollection(products);
			}

			public void InitiatePurchase(Product product)
			{
				bool paid = StoreStandIn.PayNextPurchase;
				StoreStandIn.PayNextPurchase = false;
				Debug.Log("IStoreController.InitiatePurchase " + product.definition.id + (paid ? ": paid (test switch)" : ": not paid"));
				Engine.After(0, delegate ()
				{
					if (paid)
					{
						s_transactions++;
						product.transactionID = "standin-" + s_transactions;
						product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
						m_listener.ProcessPurchase(new PurchaseEventArgs(product));
					}
					else
					{
						m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					}
				});
			}
		}
	}
}
