/*
 * Sells books through Unity IAP. InitializePurchasing registers one non-consumable product for
 * each loaded book that has book data, is not yet purchased and has a purchase ID. Unity IAP then
 * calls OnInitialized or OnInitializeFailed. Until OnInitialized stores the controller and the
 * extension provider, HasProduct is false, so price lookups give an empty string and buying or
 * restoring only shows a popup. A finished purchase is matched back to its books by purchase ID
 * and recorded through CompletePurchase, which raises OnPurchase.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPManager : MonoBehaviour, IStoreListener {

	/// <summary>
	/// Set in Awake, so it holds whichever IAPManager woke last.
	/// </summary>
	public static IAPManager activeInstance;

	private IStoreController m_StoreController;
	private IExtensionProvider m_StoreExtensionProvider;

	public event Action<string> OnPurchase;

	// purchases always go through the store
	public bool DebugMode { get { return false; } }

	void Awake() {
		activeInstance = this;
	}

	public void InitializePurchasing() {
		// After success a second call does nothing, but while the first request is still pending
		// IsInitialized is false and another initialisation starts.
		if( IsInitialized() )
			return;

		var builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );

		foreach( Book b in BBGameController.LoadedBooks.Values ) {
			if( b.bookData == null || b.bookData.IsPurchased() || string.IsNullOrEmpty( b.bookData.GetPurchaseID() ) )
				continue;
			builder.AddProduct( b.bookData.GetPurchaseID() , ProductType.NonConsumable );
		}

		UnityPurchasing.Initialize( this , builder );
	}

	public bool IsInitialized() {
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	public bool HasProduct( string productId ) {
		if( !IsInitialized() || string.IsNullOrEmpty( productId ) )
			return false;
		Product product = m_StoreController.products.WithID( productId );
		// A product the store knows but marks unavailable also counts as missing.
		return product != null && product.availableToPurchase;
	}

	public string GetFormattedPrice( string productId ) {
		if( !HasProduct( productId ) )
			return string.Empty;
		return m_StoreController.products.WithID( productId ).metadata.localizedPriceString;
	}

	public void BuyProductID( string productId ) {
		if( !HasProduct( productId ) ) {
			PopupPanel.PopupSingleButton( ConfigManager.Get<string>("purchase_unavailable") , ConfigManager.Get<string>("popup_ok") , null );
			return;
		}
		m_StoreController.InitiatePurchase( productId );
	}

	public void RestorePurchases() {
		if( !IsInitialized() ) {
			PopupPanel.PopupSingleButton( ConfigManager.Get<string>("purchase_notonline") , ConfigManager.Get<string>("popup_ok") , null );
			return;
		}
		// Restoring goes through the Apple extension, and the callback's flag picks the success or
		// failure text.
		m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions( (result) => {
			PopupPanel.PopupSingleButton( ConfigManager.Get<string>( result ? "purchase_restored" : "purchase_restore_failed" ) , ConfigManager.Get<string>("popup_ok") , null );
		});
	}

	public void CompletePurchase( MercuryCloudBook book ) {
		BBGameController.AddBookPurchase( book.ID );
		if( OnPurchase != null )
			OnPurchase( book.ID );
	}

	public void OnInitialized( IStoreController controller , IExtensionProvider extensions ) {
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
	}

	public void OnInitializeFailed( InitializationFailureReason error ) {
		Debug.Log("[IAPManager] Purchasing failed to initialise: " + error);
	}

	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs args ) {
		string productId = args.purchasedProduct.definition.id;
		// Every loaded book whose purchase ID matches is recorded, not only the first. When none
		// matches, nothing is recorded but the store is still told Complete.
		foreach( Book b in BBGameController.LoadedBooks.Values ) {
			if( b.bookData != null && b.bookData.GetPurchaseID() == productId )
				CompletePurchase( b.bookData );
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed( Product product , PurchaseFailureReason reason ) {
		Debug.Log("[IAPManager] Purchase of " + (product != null ? product.definition.id : "?") + " failed: " + reason);
		PopupPanel.PopupSingleButton( ConfigManager.Get<string>("purchase_failed") , ConfigManager.Get<string>("popup_ok") , null );
	}
}
