/*
 * Connects game code to a native in-app purchase layer through a scene singleton. Awake registers
 * the first instance as Instance. Start flattens the assigned catalog into parallel arrays,
 * choosing each product's store ID by the compile-time market type. Purchases go out through
 * GaltanoIAPNative.BuyProduct. Native results arrive as one string message per callback. Each
 * callback parses the JSON fields it needs and enqueues the iterator that m_user returns onto
 * UnityMainThreadDispatcher, so the matching event fires on the main thread.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using JalmeRex.SimpleJSON;
using GaltanoIAP;

/*
 * This class will be on the object: [GaltanoIAPManager] in the scene.
 * You can then use IAPManager.Instance to get to it.
 * 
 * This class does basic initialization logic (finding and caching things, etc.)
 * 
 * IMPORTANT: All UnitySendMessage routines need to be in this file and sync'd with the native layer.
 */

namespace JalmeRex
{
    public class IAPManager : MonoBehaviour
    {
        /// <summary>
        /// The numeric values 0 to 3 are used directly as indexes into each product's
        /// productIds.values. Their order matches the four default entries in IAPProductIdentifier:
        /// iOS, Play Store, Samsung, Amazon.
        /// </summary>
        public enum MarketType
        {
            None = -1,
            iOS = 0,
            Android_Google,
            Android_Samsung,
            Android_Amazon,

            Count
        };

        /// <summary>
        /// Being const, the market is fixed at build time. Android_Google is 1, so
        /// SetProductsIdentifiers reads values[1] for every product.
        /// </summary>
        const MarketType marketType = MarketType.Android_Google;

        static IAPManager ms_instance = null;
        public IAPProductCatalog iapCatalog;
		/// <summary>
		/// Every callback below dereferences m_user, so it must be assigned before the native side
		/// sends any message.
		/// </summary>
		public IAPManagerUser m_user;
        
        //internal work fields holding the product data
        string[] productIds;
        /// <summary>
        /// These arrays stay parallel: index i in each one describes the same catalog entry, in
        /// catalog order.
        /// </summary>
        string[] productLocalIds;
        bool[] restorableProducts;
        string[] titles;
        string[] descriptions;
        string[] localPrices;

        public string playStorePublicKey = "YOUR_PLAY_STORE_PUBLIC_KEY";
        public bool debuggingEnabled = true;
        public bool developmentEnabled = true;
        public bool inSandbox = true;
        public string validationServer = "http://iap.validation.example";
        public string environment = "PROD";

        /// <summary>
        /// Stays null until the first IAPManager runs Awake.
        /// </summary>
        public static IAPManager Instance
        {
            get { return ms_instance; }
        }

        /// <summary>
        /// GetAsJsonString serializes the public string fields with JsonUtility into one JSON
        /// object string.
        /// </summary>
        public class GameSpecificDataJson
        {
            public string user_id;
            public string app_ver;
            public string ver;
            public string bucket;
            public string local_product;
            public string sandbox;
            public string buy_context;

            public string GetAsJsonString()
            {
                return JsonUtility.ToJson(this);
            }
        }

		#region Unity Callback functions
		void CheckProductsStateCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			// Calling the m_user method only creates the iterator; none of its body, including the
			// event Invoke, runs until the dispatcher starts it.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.CheckProductsStateCallback (jsonData["nResponse"].AsInt));
		}

		void PurchaseTransactionCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			// Only the product id field is read from the message; any other fields are ignored.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.PurchaseTransactionCallback (jsonData ["szProductId"].Value));
		}

		void RestoreTransactionCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.RestoreTransactionCallback (jsonData ["szProductId"].Value));
		}

		void PurchaseReceiptValidationCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			// Forwards both the numeric response and its description, in that order, to the
			// receipt validation event.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.PurchaseReceiptValidationCallback (jsonData ["nResponse"].AsInt, jsonData ["szResponseDescr"].Value));
		}

		void ReceiptReceivedCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.ReceiptReceivedCallback (jsonData ["szReceipt"].Value));
		}

		void BuyProductCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			// Reads four fields in the order BuyProductCallback declares its parameters: product
			// id, game data, error description, error code.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.BuyProductCallback (jsonData["szProductId"].Value, jsonData["szGameSpecificData"].Value, jsonData["errorDescr"].Value, jsonData["errorCode"].AsInt));
		}

		void RestorePurchasesCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			// Same as the buy result but without a product id.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.RestorePurchasesCallback (jsonData["szGameSpecificData"].Value, jsonData["errorDescr"].Value, jsonData["errorCode"].AsInt));
		}

		void PurchaseReceiptCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			// Receipt, product id and signature are passed in that order to the three-string
			// purchase receipt event.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.PurchaseReceiptCallback (jsonData["szReceipt"].Value, jsonData["szProductId"].Value, jsonData["szSignatureData"].Value));
		}

		void InitPurchaseCallback(string message)
		{
			// The message payload is not parsed here; only the arrival of the call matters.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.InitPurchaseCallback());
		}

		void DialogDisplayedCallback(string message)
		{
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.DialogDisplayedCallback());
		}

		void ReportPurchaseStatisticsCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.ReportPurchaseStatisticsCallback (jsonData ["nResponse"].AsInt, jsonData ["szResponseDescr"].Value));
		}

		void FlushLocalStatisticsCallback(string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.FlushLocalStatisticsCallback (jsonData ["nResponse"].AsInt, jsonData ["szResponseDescr"].Value));
		}

		void IsApplicationInSandboxCallback (string message)
		{
			var jsonData = SimpleJSON.JSON.Parse (message);
			// Reads the field as a boolean and forwards it unchanged.
			UnityMainThreadDispatcher.Instance.Enqueue(m_user.IsApplicationInSandboxCallback (jsonData ["isApplicationInSandbox"].AsBool));
		}
		#endregion

		#region Unity Methods
        void Awake()
        {
            //INIT SINGLETON
            if (ms_instance == null)
            {
                // The first instance to wake becomes the shared one. Any later instance removes
                // this component and returns, leaving Instance unchanged.
                ms_instance = this;
            }
            else
            {
                //SimpleIAP is a kind of 'singleton' type of object. It can only exist once
                DestroyImmediate(this);
                return;
            }
        }

        // Use this for initialization
        void Start()
        {
            //grab the list of all the products to set up for this store and send it on
            SetProductsIdentifiers(iapCatalog.products);
        }
        #endregion

        #region Command methods
        /*
         * IMPORTANT: These functions are the 'contract' between C# and the Native/IAP DLL. 
         * They cannot have overloads and they cannot have default arguments
         */
        public void SetProductsIdentifiers(List<IAPProductIdentifier> productsIdendifiersList)
        {
            // Fresh lists are built so a second call replaces the earlier product data completely
            // instead of appending to it.
            List<string> newProductIds = new List<string>();
            List<string> newProductLocalIds = new List<string>();
            List<bool> newRestorableProducts = new List<bool>();
            List<string> newTitles = new List<string>();
            List<string> newDescriptions = new List<string>();
            List<string> newLocalPrices = new List<string>();

            foreach(IAPProductIdentifier prodId in productsIdendifiersList)
            {
                // Picks the ID for the current market. For example, with the default values
                // {"ios","google play","samsung","amazon"} and marketType 1, this adds "google
                // play". Each product's values array needs at least (int)marketType + 1 entries.
                newProductIds.Add (prodId.productIds.values[(int)marketType]);
                newProductLocalIds.Add (prodId.productLocalId);
                newRestorableProducts.Add (prodId.restorable);
                newTitles.Add (prodId.title);
                newDescriptions.Add (prodId.description);
                newLocalPrices.Add (prodId.localPrice);
            }

            // All six arrays are assigned only after the loop, so they switch to the new catalog
            // together and keep equal lengths.
            this.productIds = newProductIds.ToArray();
            this.productLocalIds = newProductLocalIds.ToArray();
            this.restorableProducts = newRestorableProducts.ToArray();
            this.titles = newTitles.ToArray();
            this.descriptions = newDescriptions.ToArray();
            this.localPrices = newLocalPrices.ToArray();
        }

        public void BuyProduct(string szProductId, string szGameSpecificData)
        {
            // Both strings are passed unchanged to the native layer.
            GaltanoIAPNative.BuyProduct(szProductId, szGameSpecificData);
        }
        #endregion
    }
}
