/*
 * Window content for the in-app purchase shop. OnBuyButtonClick fills a game-specific data object
 * with fixed values, serializes it to JSON and asks the IAP manager singleton to buy a fixed
 * product id with that JSON. Each of the other public methods is a callback that only writes its
 * arguments to the Unity log with a "CBR" prefix. None of these callbacks changes state or the UI,
 * and which purchase events reach them is not set here.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

public class IAPShopWindowContent : NWPWindowContent
{

    public IAPShopWindowContent() { }

    // Test button
    public void OnBuyButtonClick()
    {
        // Every field is a hardcoded string; the object is passed to BuyProduct only in its JSON
        // string form.
        JalmeRex.IAPManager.GameSpecificDataJson itemJSON = new JalmeRex.IAPManager.GameSpecificDataJson();
        itemJSON.user_id = "1000001";
        itemJSON.app_ver = "1.860";
        itemJSON.ver = "102110680";
        itemJSON.bucket = "1";       
        itemJSON.local_product = "silver";
        itemJSON.sandbox = "1";
        itemJSON.buy_context = "shop_menu";

        // test buy product
        JalmeRex.IAPManager.Instance.BuyProduct("com.example.app.silver", itemJSON.GetAsJsonString());
    }

    /// <summary>
    /// nResponse is logged as a raw number and is not interpreted here.
    /// </summary>
    public void OnCheckProductsState(Int32 nResponse)
    {
        Debug.Log("CBR OnCheckProductsState " + nResponse);
    }

    public void OnPurchaseTransaction(String szProductId)
    {
        Debug.Log("CBR OnPurchaseTransaction " + szProductId);
    }

    public void OnRestoreTransaction(String szProductId)
    {
        Debug.Log("CBR OnRestoreTransaction " + szProductId);
    }

    public void OnReceiptValidation(Int32 nResponse, String szResponseDescr)
    {
        // The log text uses the label OnPurchaseReceiptValidation, not the method name, so search
        // the logs for that label.
        Debug.Log("CBR OnPurchaseReceiptValidation " + nResponse + " | " + szResponseDescr);
    }

    public void OnReceiptReceived(String szReceipt)
    {
        Debug.Log("CBR OnReceiptReceived " + szReceipt);
    }

    public void OnBuyProduct(String szProductId, String szGameSpecificData, String errorDescr, Int32 errorCode)
    {
        // Success and failure both arrive through this one callback; it logs the id, data, error
        // text and code in that order without branching on errorCode.
        Debug.Log("CBR OnBuyProduct " + szProductId + " | " + szGameSpecificData + " | " + errorDescr + " | " + errorCode);
    }

    public void OnRestorePurchases(String szGameSpecificData, String errorDescr, Int32 errorCode)
    {
        Debug.Log("CBR OnRestorePurchases " + szGameSpecificData + " | " + errorDescr + " | " + errorCode);
    }

    public void OnPurchaseReceipt(String szReceipt, String szProductId, String szSignatureData)
    {
        Debug.Log("CBR OnPurchaseReceipt " + szReceipt + " | " + szProductId + " | " + szSignatureData);
    }

    public void OnInitPurchase()
    {
        Debug.Log("CBR OnInitPurchase");
    }

    public void OnDialogDisplayed()
    {
        Debug.Log("CBR OnDialogDisplayed");
    }

    public void OnReportPurchaseStatistics(Int32 nResponse, String szResponseDescr)
    {
        Debug.Log("CBR OnReportPurchaseStatistics " + nResponse + " | " + szResponseDescr);
    }

    public void OnFlushLocalStatistics(Int32 nResponse, String szResponseDescr)
    {
        Debug.Log("CBR OnFlushLocalStatistics " + nResponse + " | " + szResponseDescr);
    }

    public void OnApplicationInSandbox(bool isApplicationInSandbox)
    {
        Debug.Log("CBR OnApplicationInSandbox " + isApplicationInSandbox);
    }
}
