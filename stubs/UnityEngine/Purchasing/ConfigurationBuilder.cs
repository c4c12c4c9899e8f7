// Stand-in for Unity IAP's UnityEngine.Purchasing.ConfigurationBuilder and StandardPurchasingModule
// (with UnityEngine.Purchasing.Extension.IPurchasingModule): collects the products that the game
// declares before initialising the store.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{
	}
}

namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule : IPurchasingModule
	{
		static StandardPurchasingModule s_instance;

		public static StandardPurchasingModule Instance()
		{
			if (s_instance == null)
			{
				s_instance = new StandardPurchasingModule();
			}
			return s_instance;
		}
	}

	public class ConfigurationBuilder
	{
		readonly List<ProductDefinition> m_products = new List<ProductDefinition>();

		ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			return new ConfigurationBuilder();
		}

		internal List<ProductDefinition> definitions
		{
			get { return m_products; }
		}

		// A product id added twice keeps its first definition.
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (m_products.Find(p => p.id == id) == null)
			{
				m_products.Add(new ProductDefinition(id, id, type));
			}
			return this;
		}
	}
}
