// Stand-in for the app store's billing (UnityEngine.Purchasing). It charges nobody: a purchase answers unpaid
// on the next frame unless a test's own call sets approveForTest; a restore restores nothing and says it is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
	public enum ProductType {
		NonConsumable
	}

	public enum InitializationFailureReason {
		PurchasingUnavailable
	}

	public enum PurchaseFailureReason {
		PaymentDeclined
	}

	public enum PurchaseProcessingResult {
		Complete
	}

	public interface IStoreListener {
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public interface IStoreController {
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IStoreExtension {
	}

	public interface IAppleExtensions : IStoreExtension {
		void RestoreTransactions(Action<bool> callback);
	}

	public interface IExtensionProvider {
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IPurchasingModule {
	}

	public class StandardPurchasingModule : IPurchasingModule {
		public static StandardPurchasingModule Instance() {
			return new StandardPurchasingModule();
		}
	}

	public class AppleAppStore {
		public const string Name = "AppleAppStore";
	}

	public class IDs : IEnumerable {
		readonly Dictionary<string, string> _ids = new Dictionary<string, string>();

		public void Add(string id, string store) {
			_ids[store] = id;
		}

		public IEnumerator GetEnumerator() {
			return _ids.GetEnumerator();
		}
	}

	public class ProductDefinition {
		public string id;
	}

	public class ProductMetadata {
		public decimal localizedPrice;
	}

	public class Product {
		public ProductDefinition definition = new ProductDefinition();
		public ProductMetadata metadata = new ProductMetadata();
	}

	public class ProductCollection {
		internal readonly List<Product> all = new List<Product>();

		public Product WithID(string id) {
			return all.Find(p => p.definition.id == id);
		}
	}

	public class PurchaseEventArgs {
		public Product purchasedProduct;
	}

	public class ConfigurationBuilder {
		internal readonly ProductCollection products = new ProductCollection();

		public static ConfigurationBuilder Instance(IPurchasingModule module) {
			return new ConfigurationBuilder();
		}

		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) {
			Product product = new Product();
			product.definition.id = id;
			product.metadata.localizedPrice = 0.99m;
			products.all.Add(product);
			return this;
		}
	}

	public class UnityPurchasing {
		// Only a test's own call sets this; nothing else approves a purchase.
		public static bool approveForTest;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
			Store store = new Store { listener = listener, products = builder.products };
			listener.OnInitialized(store, store);
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions {
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }

			public void InitiatePurchase(string productId) {
				Product product = products.WithID(productId);
				Engine.Post(() => {
					if (approveForTest) {
						listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
					} else {
						Debug.Log("[store] " + productId + " not paid");
						listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
					}
				});
			}

			public T GetExtension<T>() where T : IStoreExtension {
				return (T)(object)this;
			}

			public void RestoreTransactions(Action<bool> callback) {
				Debug.Log("[store] nothing to restore");
				Engine.Post(() => callback(true));
			}
		}
	}
}
