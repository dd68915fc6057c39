/*
 * Exposes one serializable UnityEvent per native callback so that game handlers can be wired up in
 * the Inspector. IAPManager calls these callback methods and queues the returned IEnumerator on
 * UnityMainThreadDispatcher. When the dispatcher first advances that iterator, the method invokes
 * its event with the parsed values, yields null once, and then finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

namespace JalmeRex
{
public class IAPManagerUser : MonoBehaviour
{
	#region Events
	#region Custom Events
	/// <summary>
	/// These concrete subclasses give each generic UnityEvent signature a non-generic serializable
	/// type, so the fields below can be shown and edited in the Inspector.
	/// </summary>
	[System.Serializable]
	public class StringEvent : UnityEvent<string> {}

	[System.Serializable]
	public class IntEvent : UnityEvent<int> {}

	[System.Serializable]
	public class IntStringEvent : UnityEvent<int, string> {}

	[System.Serializable]
	public class BoolEvent : UnityEvent<bool> {}

	[System.Serializable]
	public class String3IntEvent : UnityEvent<string, string, string, int> {}

	[System.Serializable]
	public class String2IntEvent : UnityEvent<string, string,  int> {}

	[System.Serializable]
	public class String3Event : UnityEvent<string, string, string> {}
	#endregion Custom Events

	public IntEvent onCheckProductsState;
	public StringEvent onPurchaseTransaction;
	public StringEvent onRestoreTransaction;
	public IntStringEvent onReceiptValidation;
	public StringEvent onReceiptReceived;
	public String3IntEvent onBuyProduct;
	public String2IntEvent onRestorePurchases;
	public UnityEvent<string, string, string> onPurchaseReceipt;
	public UnityEvent onInitPurchase;
	public UnityEvent onDialogDisplay;
	public IntStringEvent onReportPurchaseStatistics;
	public IntStringEvent onFlushLocalStatistics;
	public BoolEvent onApplicationInSandbox;
	#endregion Events

	#region Event Callbacks
	/// <summary>
	/// Invoke runs on the iterator's first step, before the yield. Listeners therefore run inside
	/// the dispatcher's execution, not inside the native message handler.
	/// </summary>
	public IEnumerator CheckProductsStateCallback(int nResponse)
	{
		onCheckProductsState.Invoke(nResponse);
		yield return null;
	}

	public IEnumerator PurchaseTransactionCallback(string szProductId)
	{
		onPurchaseTransaction.Invoke(szProductId);
		yield return null;
	}

	public IEnumerator RestoreTransactionCallback(string szProductId)
	{
		onRestoreTransaction.Invoke(szProductId);
		yield return null;
	}

	public IEnumerator PurchaseReceiptValidationCallback(int nResponse, string szResponseDescr)
	{
		onReceiptValidation.Invoke(nResponse, szResponseDescr);
		yield return null;
	}

	public IEnumerator ReceiptReceivedCallback(string szReceipt)
	{
		onReceiptReceived.Invoke(szReceipt);
		yield return null;
	}

	/// <summary>
	/// The parameter order matches the fields IAPManager.BuyProductCallback reads from the JSON
	/// message.
	/// </summary>
	public IEnumerator BuyProductCallback(string szProductId, string szGameSpecificData, string errorDescr, int errorCode)
	{
		onBuyProduct.Invoke(szProductId, szGameSpecificData, errorDescr, errorCode);
		yield return null;
	}

	/// <summary>
	/// Carries the same error pair as the buy result, preceded by the game-specific data string.
	/// </summary>
	public IEnumerator RestorePurchasesCallback(string szGameSpecificData, string errorDescr, int errorCode)
	{
		onRestorePurchases.Invoke(szGameSpecificData, errorDescr, errorCode);
		yield return null;
	}

	public IEnumerator PurchaseReceiptCallback(string szReceipt, string szProductId, string szSignatureData)
	{
		onPurchaseReceipt.Invoke(szReceipt, szProductId, szSignatureData);
		yield return null;
	}

	/// <summary>
	/// Takes no arguments because IAPManager does not parse the init message.
	/// </summary>
	public IEnumerator InitPurchaseCallback()
	{
		onInitPurchase.Invoke();
		yield return null;
	}

	public IEnumerator DialogDisplayedCallback()
	{
		onDialogDisplay.Invoke();
		yield return null;
	}

	public IEnumerator ReportPurchaseStatisticsCallback(int nResponse, string szResponseDescr)
	{
		onReportPurchaseStatistics.Invoke(nResponse, szResponseDescr);
		yield return null;
	}

	public IEnumerator FlushLocalStatisticsCallback(int nResponse, string szResponseDescr)
	{
		onFlushLocalStatistics.Invoke(nResponse, szResponseDescr);
		yield return null;
	}

	/// <summary>
	/// Receives the parsed boolean from the isApplicationInSandbox field and passes it to the
	/// listeners.
	/// </summary>
	public IEnumerator IsApplicationInSandboxCallback (bool isApplicationInSandbox)
	{
		onApplicationInSandbox.Invoke(isApplicationInSandbox);
		yield return null;
	}
	#endregion Callbacks
}
}
