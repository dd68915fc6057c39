// Stands in for the Galtano IAP plug-in's native store layer (the store library IAPManager's commands go to): it bills
// nothing. Each purchase is answered as the native layer answers, by the BuyProductCallback message to the
// [GaltanoIAPManager] object, and as unpaid: an error code, nothing granted; only a test's own call changes the answer.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace GaltanoIAP
{
    public static class GaltanoIAPNative
    {
        public const string ManagerObjectName = "[GaltanoIAPManager]";
        /// <summary>The billing library's result codes that the answers carry.</summary>
        public const int UserCanceled = 1, BillingUnavailable = 3;

        static int s_nextErrorCode = BillingUnavailable;
        static string s_nextErrorDescr = "Billing unavailable";

        /// <summary>Stand-in only, for a test: the answer to the next purchase (for one, the player cancelling it).</summary>
        public static void AnswerNextPurchase(int errorCode, string errorDescr)
        {
            s_nextErrorCode = errorCode;
            s_nextErrorDescr = errorDescr;
        }

        /// <summary>Asks the store for the product; the answer goes to the manager object, as UnitySendMessage sends it (dropped when no such object is active).</summary>
        public static void BuyProduct(string szProductId, string szGameSpecificData)
        {
            var answer = new Dictionary<string, object>
            {
                { "szProductId", szProductId }, { "szGameSpecificData", szGameSpecificData },
                { "errorDescr", s_nextErrorDescr }, { "errorCode", s_nextErrorCode },
            };
            s_nextErrorCode = BillingUnavailable;
            s_nextErrorDescr = "Billing unavailable";
            GameObject manager = GameObject.Find(ManagerObjectName);
            if (manager != null) manager.SendMessage("BuyProductCallback", JsonSerializer.Serialize(answer));
        }
    }
}
