// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Initialization succeeds with the configured
// products on a later frame; every purchase fails on a later frame with PaymentDeclined.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { }
	public enum PurchaseFailureReason { PaymentDeclined }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product, string payload);
		void ConfirmPendingPurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public class ProductDefinition
	{
		public ProductDefinition(string id) { this.id = id; }
		public string id { get; }
		public string storeSpecificId { get { return id; } }
	}

	public class ProductMetadata
	{
		/// <summary>
		/// Price strings and currency stay empty and localizedPrice stays 0, unlike Unity IAP,
		/// which fills them from the store.
		/// </summary>
		public string localizedPriceString { get; } = string.Empty;
		public string isoCurrencyCode { get; } = string.Empty;
		public decimal localizedPrice { get; }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public bool availableToPurchase { get { return true; } }
		/// <summary>Unpaid: no receipt.</summary>
		public string receipt { get { return null; } }
	}

	public class ProductCollection
	{
		readonly Product[] m_Products;
		internal ProductCollection(IEnumerable<Product> products) { m_Products = products.ToArray(); }
		public Product WithID(string id) { return m_Products.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; }
	}

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule s_Instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return s_Instance; }
	}

	public class ConfigurationBuilder
	{
		ConfigurationBuilder() { }
		/// <summary>
		/// The modules are ignored here, unlike Unity IAP, which uses them to choose the store.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
		public HashSet<ProductDefinition> products { get; } = new HashSet<ProductDefinition>();
		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!products.Any(p => p.id == id))
				products.Add(new ProductDefinition(id));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Answers on a later frame, as the store does.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store(listener, builder.products.Select(d => new Product(d)));
			Engine.AddPending(System.Threading.Tasks.Task.CompletedTask, () => listener.OnInitialized(store, store));
		}

		/// <summary>The unpaid store: it has the products but takes no payment.</summary>
		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			readonly IStoreListener m_Listener;
			internal Store(IStoreListener listener, IEnumerable<Product> products)
			{
				m_Listener = listener;
				this.products = new ProductCollection(products);
			}
			public ProductCollection products { get; }
			public void InitiatePurchase(Product product, string payload)
			{
				Engine.AddPending(System.Threading.Tasks.Task.CompletedTask, () => m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
			}
			public void ConfirmPendingPurchase(Product product) { }
			public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }
			/// <summary>
			/// The callback runs at once with true and restores nothing, unlike the Apple store,
			/// which answers later with the result.
			/// </summary>
			public void RestoreTransactions(Action<bool> callback) { callback(true); }
		}
	}
}

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule { }
}
