using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thin in-app purchase wrapper over the billing plugin. Callers hand in their handlers with each
/// purchase and take them out again with clearListeners once an answer came.
/// </summary>
public static class IAPInterface
{
	// The plugin reports a success as a transaction; callers only want its product id
	private static Action<string> s_PurchaseSuccess = null;


	public static bool canMakePayments()
	{
		return StoreKitBinding.canMakePayments();
	}


	public static void purchaseProduct( string productId, Action<string> onSuccess, Action<string> onFailed, Action<string> onCancelled )
	{
		s_PurchaseSuccess += onSuccess;
		StoreKitManager.purchaseSuccessful -= OnPurchaseSuccessful;		// Never forward twice
		StoreKitManager.purchaseSuccessful += OnPurchaseSuccessful;
		StoreKitManager.purchaseFailed += onFailed;
		StoreKitManager.purchaseCancelled += onCancelled;

		StoreKitBinding.purchaseProduct( productId, 1 );
	}


	public static void clearListeners( Action<string> onSuccess, Action<string> onFailed, Action<string> onCancelled, Action<List<StoreKitProduct>> onProductData )
	{
		s_PurchaseSuccess -= onSuccess;
		StoreKitManager.purchaseFailed -= onFailed;
		StoreKitManager.purchaseCancelled -= onCancelled;
		StoreKitManager.productListReceived -= onProductData;
	}


	private static void OnPurchaseSuccessful( StoreKitTransaction transaction )
	{
		if( null != s_PurchaseSuccess ) {
			s_PurchaseSuccess( transaction.productIdentifier );
		}
	}
}
