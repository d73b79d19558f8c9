/*
 * Lazy singleton that sets up Unity IAP with one non-consumable remove-ads product.
 * RuntimeInitializeOnLoadMethod creates it at startup, so the store starts initializing early.
 * OnInitialized keeps the controller and extensions for purchases and restores, and fires
 * onInitlized. Purchase results hide the loading overlay, show a localized dialog and clear
 * inPurchasing; a success also marks the player as paid in PlayerPrefs and hides the banner.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
public class IAPHelper : IStoreListener {

	private static IAPHelper _instance = null;
	IStoreController controller;
	IExtensionProvider extensions;

	public class ItemInfo{
		public int index;
		public string productID;
		public int getNumber;
		public float cost;
		public string nameID;
	}

	public static event Action onInitlized;

	public static IAPHelper Instance{
		get{
			if(_instance == null){
				_instance = new IAPHelper();
			}
			return _instance;
		}
	}

	[RuntimeInitializeOnLoadMethod]
	public static void Setup(){
		IAPHelper import = IAPHelper.Instance;
	}


	public static bool paidUser{
		get{
			return PlayerPrefs.GetInt("paid_user",0)==1;
		}
		set{
			PlayerPrefs.SetInt("paid_user",value?1:0);
		}
	}

	/// <summary>
	/// Apple restore. It needs initialization to have finished, since extensions is null until
	/// OnInitialized runs. The overlay is hidden whatever the result.
	/// </summary>
	public void Recover(){
		LoadingView.Show ();
		extensions.GetExtension<IAppleExtensions> ().RestoreTransactions (delegate(bool obj) {
			LoadingView.Hide();
		});
	}
	public static bool inPurchasing;

	/// <summary>
	/// Needs an initialized controller. The overlay stays up until ProcessPurchase or
	/// OnPurchaseFailed runs.
	/// </summary>
	public void LaunchProduct(string productID){
		inPurchasing = true;
		LoadingView.Show ();

		controller.InitiatePurchase (productID);
	}
	public IAPHelper(){
		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		builder.AddProduct (
			"removead",
			ProductType.NonConsumable,
			new IDs (){{"com_elvilia_klotski_removead",AppleAppStore.Name}}
		);

		UnityPurchasing.Initialize (this, builder);

	}
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		this.extensions = extensions;
		if (onInitlized != null) {
			onInitlized ();
		}
	}

	public bool isAvailable{
		get{
			
			return controller != null;
		}
	}

	public void OnInitializeFailed (InitializationFailureReason error)
	{
	}

	public void OnPurchaseFailed (Product i, PurchaseFailureReason p)
	{
		LoadingView.Hide ();
		PageDialog page = UISceneManager.current.FindUIByName ("PageDialog").GetComponent<PageDialog> ();
		page.text.text = ULocalization.Localize.GetValue ("purchase_failed");
		UISceneManager.current.ToPageAdditive ("PageDialog");

		inPurchasing = false;
	}

	/// <summary>
	/// Every processed purchase sets paidUser, whatever its id, and reports its localized price to
	/// analytics. Returning Complete tells the store the purchase is fully handled.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		LoadingView.Hide ();
		PageDialog page = UISceneManager.current.FindUIByName ("PageDialog").GetComponent<PageDialog> ();
		page.text.text = ULocalization.Localize.GetValue ("purchase_success");
		UISceneManager.current.ToPageAdditive ("PageDialog");
		string productID = e.purchasedProduct.definition.id;



		paidUser = true;
		ADController.HideBanner ();

		Umeng.GA.Pay ((double)e.purchasedProduct.metadata.localizedPrice,Umeng.GA.PaySource.AppStore,1);

		inPurchasing = false;
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Returns null before store initialization.
	/// </summary>
	public Product FindProduct(string id){

		if (controller == null) {
			return null;
		}
		return controller.products.WithID (id);
	}
}
