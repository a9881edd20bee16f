// Stand-in for the StoreKit-style billing plugin (binding, manager events, data types). No store is
// reached: every purchase answers unpaid with purchaseFailed a moment later, unless a test's own
// TestOnlyApprove(true) lets the next one succeed. canMakePayments is true.
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreKitProduct
{
	public string productIdentifier;
	public string currencySymbol;
	public string price;
}

public class StoreKitTransaction
{
	public string productIdentifier;
}

public static class StoreKitManager
{
	public static event Action<StoreKitTransaction> purchaseSuccessful;
	public static event Action<string> purchaseFailed;
	public static event Action<string> purchaseCancelled;
	public static event Action<List<StoreKitProduct>> productListReceived;

	internal static void Reset()
	{
		purchaseSuccessful = null;
		purchaseFailed = null;
		purchaseCancelled = null;
		productListReceived = null;
	}

	internal static void Succeeded(StoreKitTransaction t) { if (null != purchaseSuccessful) purchaseSuccessful(t); }
	internal static void Failed(string error) { if (null != purchaseFailed) purchaseFailed(error); }
}

public static class StoreKitBinding
{
	const float AnswerTime = 0.5f;
	static bool s_ApproveNext;

	/// <summary>Host/test record: the product id of every purchase asked for.</summary>
	public static readonly List<string> Purchases = new List<string>();

	internal static void Reset()
	{
		StoreKitManager.Reset();
		s_ApproveNext = false;
		Purchases.Clear();
	}

	/// <summary>Test-only call: approve (or not) the next purchase instead of answering it unpaid.</summary>
	public static void TestOnlyApprove(bool approve) { s_ApproveNext = approve; }

	public static bool canMakePayments() { return true; }

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		Purchases.Add(productIdentifier);
		bool approved = s_ApproveNext;
		s_ApproveNext = false;
		Debug.Log("StoreKit: purchase " + productIdentifier + " x" + quantity);
		PluginClock.After(AnswerTime, () =>
		{
			if (approved)
				StoreKitManager.Succeeded(new StoreKitTransaction { productIdentifier = productIdentifier });
			else
				StoreKitManager.Failed("Unable to connect to the store (not paid)");
		});
	}
}
