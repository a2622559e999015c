// Stands in for the in-app billing plugin "StoreKit" (Google Play receipts behind a StoreKit-named API): no store is reachable, nothing is ever paid.
using UnityEngine;

/// <summary>
/// The billing plugin as the game calls it. There is no store behind it: the product request brings no prices,
/// Buy ends in handlerBuyFailed, there is no receipt and no pending purchase. isEnable starts false and is changed
/// only by the game's own "LIVE" path or a test's own call.
/// </summary>
public class StoreKit
{
	public delegate void RequestProductFinishedDelegate(string sPriceInfo);
	public delegate void BuyFinishedDelegate(string sProductId);
	public delegate void BuyFailedDelegate(string sProductId, SKError error);

	public static bool isEnable = false;
	/// <summary>name of the game object the plugin reports to (InstallResult)</summary>
	public static string m_Obj;
	/// <summary>"id:title:price:price|…" of the products the store knows</summary>
	public static string m_priceInfo;
	public static string purchasingProductIdentifier;
	public static string[] sArrProductIds = {
		"com.mobblo.allstars.cash.30", "com.mobblo.allstars.cash.55", "com.mobblo.allstars.cash.115",
		"com.mobblo.allstars.cash.240", "com.mobblo.allstars.cash.650" };

	static StoreKit instance;

	public RequestProductFinishedDelegate handlerRequestProductFinished;
	public BuyFinishedDelegate handlerBuyFinished;
	public BuyFailedDelegate handlerBuyFailed;

	/// <summary>the plugin; made once, and then it reports its set-up to m_Obj's InstallResult</summary>
	public static StoreKit GetInstance()
	{
		if (instance == null) {
			instance = new StoreKit();
			if (m_Obj != null) GameObject.Find(m_Obj).SendMessage("InstallResult", string.Empty);
		}
		return instance;
	}

	/// <summary>asks the store for the products' prices: no store answers, so the price info is empty</summary>
	public void RequestProduct(string[] arrProductIds)
	{
		handlerRequestProductFinished(string.Empty);
	}

	/// <summary>no payment can be taken: the purchase fails</summary>
	public void Buy(string sProductId)
	{
		purchasingProductIdentifier = sProductId;
		handlerBuyFailed(sProductId, SKError.PaymentNotAllowed);
	}

	/// <summary>the receipt ("data////////signature") of a paid product: none is ever paid</summary>
	public string GetFirstProductReceipt(string sProductId)
	{
		return null;
	}

	/// <summary>consumes the receipt of a paid product: there is none</summary>
	public void ConsumeFirstProductReceipt(string sProductId)
	{
	}

	/// <summary>a product paid but not yet delivered: none</summary>
	public static string CheckPendingPurchase()
	{
		return null;
	}

	/// <summary>delivers a pending purchase: nothing is pending, so it fails</summary>
	public static void PostPurchase(string sProductId)
	{
		GetInstance().handlerBuyFailed(sProductId, SKError.PaymentInvalid);
	}
}
