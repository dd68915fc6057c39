/*
 * Runs a queue-based production building: paid products wait in queuedProducts, one runs as
 * currentProduct, and finished ones fill finishedProducts slots until collected. Each list entry
 * is an index into the asset's productList, and -1 marks an empty entry. OnUpdate finishes and
 * starts products in order, pauses while every finished slot is taken, and drives the progress bar
 * and icon. Quantities go through per-product modifiers that are reset to 1 at the start of every
 * OnUpdate. State is saved as a '!'-separated string and padded back to queueSize and slotSize on
 * load.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ProductionProductModifier
{
	public ProductAsset product;
	public float quantityMultiplier;
	/// <summary>
	/// Starts at 0 until the first Reset; GetQuantity takes the larger of this and
	/// quantityMultiplier, so an unset value has no effect.
	/// </summary>
	public float quantityExclusiveMultiplier;
	public List<float> quantityMultiplierSingles;
	public int changedTimes; // times before reset

	public ProductionProductModifier (ProductAsset _product)
	{
		product = _product;
		quantityMultiplier = 1f;
		quantityMultiplierSingles = new List<float> ();
	}

	public void Reset ()
	{
		quantityMultiplier = 1f;
		quantityExclusiveMultiplier = 1f;
		quantityMultiplierSingles.Clear ();
		changedTimes = 0;
	}
}

public class BuildingComponent_Production : BuildingComponent
{

	public int queueSize;
	public int slotSize;

	public delegate void RefreshDelegate ();

	/// <summary>
	/// Time the current product began; it is moved forward by each finished product's duration so
	/// that chained products catch up after time away.
	/// </summary>
	public double currentProductStartTime;
	/// <summary>
	/// Time the finished slots filled up and production paused, or -1 or 0 when not paused.
	/// </summary>
	public double currentProductPausedTime;
	public int currentProductDuration;
	public Dictionary<ProductAsset, ProductionProductModifier> productionProductModifiers;

	private RefreshDelegate m_refreshDelegate;
	/// <summary>
	/// Fixed-length queue of queueSize entries; StartNextProduct reads only the head, so filled
	/// entries must sit at the front.
	/// </summary>
	public List<int> queuedProducts = new List<int> ();
	public List<int> finishedProducts = new List<int> ();
	public int currentProduct = -1;
	private bool m_wasFinishedQueueFull = false;
	private bool newWasFinishedQueueFull = false;

	public bool WasFinishedQueueFull {
		get {
			return m_wasFinishedQueueFull;
		}
	}

	public BuildingComponent_Production ()
	{
				
	}

	public override string GetComponentName ()
	{
		return "production";
	}

	/// <summary>
	/// Pads both lists with -1 up to queueSize and slotSize; lists that are already longer are not
	/// shortened.
	/// </summary>
	private void ResizeLists ()
	{
		int i = queuedProducts.Count;
		while (i < queueSize) {
			queuedProducts.Add (-1);
			i++;
		}

		i = finishedProducts.Count;
		while (i < slotSize) {
			finishedProducts.Add (-1);
			i++;
		}
	}

	public ProductAsset GetProduct (int idx)
	{
		var prodAsset = asset as BuildingComponentAsset_Production;
		return prodAsset.productList [idx].product;
	}

	public ProductAmount GetFinishedProduct (int idx)
	{
		if (idx >= finishedProducts.Count || finishedProducts [idx] < 0) {
			return null;
		}

		var prodAsset = asset as BuildingComponentAsset_Production;
		var prodData = prodAsset.productList [finishedProducts [idx]];
		return new ProductAmount (prodData.product, GetQuantity (prodData));
	}

	/// <summary>
	/// Fills the first empty queue entry and charges the cost up front; returns false if the queue
	/// is full or the cost cannot be paid.
	/// </summary>
	public bool EnqueueProduct (int iProd)
	{
		var prodAsset = asset as BuildingComponentAsset_Production;
		var prodData = prodAsset.productList [iProd];
		for (int i = 0; i < queueSize; i++) {
			if (queuedProducts [i] < 0 && StorageManager.Instance.CanAfford (prodData.cost)) {
				StorageManager.Instance.DeductCost (prodData.cost);
				queuedProducts [i] = iProd;
				SaveBuilding ();
				return true;
			}
		}
		return false;
	}

	public ProductAmount GetQueuedProduct (int idx)
	{
		if (idx >= queuedProducts.Count || queuedProducts [idx] < 0) {
			return null;
		}

		var prodAsset = asset as BuildingComponentAsset_Production;
		var prodData = prodAsset.productList [queuedProducts [idx]];
		return new ProductAmount (prodData.product, GetQuantity (prodData));
	}

	/// <summary>
	/// The finished slot is cleared only when storage can take the whole quantity; otherwise it
	/// stays and a storage-full message is shown.
	/// </summary>
	public bool CollectProduct (int idx)
	{
		if (idx >= finishedProducts.Count || finishedProducts [idx] < 0) {
			return false;
		}

		var prodAsset = asset as BuildingComponentAsset_Production;
		var prodData = prodAsset.productList [finishedProducts [idx]];
		if (StorageManager.Instance.CanStoreProduct (prodData.product, GetQuantity (prodData))) {
			finishedProducts [idx] = -1;
			StorageManager.Instance.StoreProduct (prodData.product, GetQuantity (prodData));
			SaveBuilding ();
			Statistics.OnEventCollectProduct(prodData.product, GetQuantity (prodData));
			return true;
		} else {
			WindowManager.Instance.messageBox.ShowMessageDefault (null, null, null, "Not enough storage", "Storage Full");
		}

		return false;
	}

	public override void OnCreate (BuildingComponentAsset _asset)
	{
		base.OnCreate (_asset);
		var prodAsset = asset as BuildingComponentAsset_Production;

		queueSize = prodAsset.startQueueSize;
		slotSize = prodAsset.startFinishedSlots;
		ResizeLists ();

		productionProductModifiers = new Dictionary<ProductAsset, ProductionProductModifier> ();
		foreach (BuildingComponentAsset_Production.ProductData productData in prodAsset.productList) {
			var productionProductModifier = new ProductionProductModifier (productData.product);
			productionProductModifiers [productData.product] = productionProductModifier;
		}

		// -1 marks production as not paused.
		currentProductPausedTime = -1;
	}

	public override void OnFinishBuilding ()
	{
		base.OnFinishBuilding ();
	}

	/// <summary>
	/// Produces "current,start,queueSize,slotSize,paused!q0,q1,!f0,f1," - for example
	/// "2,1000,3,1,-1!0,-1,-1,!-1,".
	/// </summary>
	public override string SaveToString ()
	{
		string strVal = currentProduct.ToString () + "," + currentProductStartTime.ToString (CultureInfo.InvariantCulture) + "," + queueSize + "," + slotSize + "," + currentProductPausedTime.ToString (CultureInfo.InvariantCulture) + "!";
		foreach (int i in queuedProducts) {
			strVal += i.ToString () + ",";
		}
		strVal += "!";
		foreach (int i in finishedProducts) {
			strVal += i.ToString () + ",";
		}
		return strVal;
	}

	/// <summary>
	/// Rejects the whole string unless it has exactly three '!' parts and a header of 4 or 5
	/// fields; older 4-field headers keep the current paused time.
	/// </summary>
	public override void LoadFromString (string strVal)
	{
		string[] split = strVal.Split ('!');
		if (split == null || split.Length != 3) {
			return;
		}

		string[] split1 = split [0].Split (',');
		if (split1 == null || (split1.Length != 4 && split1.Length != 5)) {
			return;
		}

		currentProduct = Util.ParseInt (split1 [0]);

		if (currentProduct >= 0) {
			var prodAsset = asset as BuildingComponentAsset_Production;
			// The duration is not saved, so it is looked up again from the asset for the restored
			// product.
			currentProductDuration = (int)prodAsset.productList [currentProduct].productionTime;
		}

		currentProductStartTime = Util.ParseDouble (split1 [1]);
		queueSize = Util.ParseInt (split1 [2]);
		slotSize = Util.ParseInt (split1 [3]);
		if (split1.Length >= 5) {
			currentProductPausedTime = Util.ParseDouble (split1 [4]);
		}

		queuedProducts.Clear ();
		split1 = split [1].Split (',');
		if (split1 != null) {
			foreach (string s in split1) {
				// Trailing commas leave empty entries, which are skipped here; ResizeLists then
				// restores the configured lengths.
				if (!string.IsNullOrEmpty (s)) {
					queuedProducts.Add (Util.ParseInt (s));
				}
			}
		}

		finishedProducts.Clear ();
		split1 = split [2].Split (',');
		if (split1 != null) {
			foreach (string s in split1) {
				if (!string.IsNullOrEmpty (s)) {
					finishedProducts.Add (Util.ParseInt (s));
				}
			}
		}

		ResizeLists ();
	}

	public void SetRefreshDelegate (RefreshDelegate refreshDelegate)
	{
		m_refreshDelegate = refreshDelegate;
	}

	/// <summary>
	/// Moves the queue head into production, shifting the rest left and appending -1 so the queue
	/// length stays at queueSize.
	/// </summary>
	private bool StartNextProduct (bool resetTime)
	{
		if (currentProduct < 0) {
			if (queuedProducts [0] >= 0) {
				currentProduct = queuedProducts [0];
				// With resetTime false the start time is left at the previous product's end, which
				// FinishCurrentProduct has just set.
				if (resetTime) {
					currentProductStartTime = TimeManager.UtcTime;
				}

				var prodAsset = asset as BuildingComponentAsset_Production;
				currentProductDuration = (int)prodAsset.productList [currentProduct].productionTime;

				queuedProducts.RemoveAt (0);
				queuedProducts.Add (-1);

				Statistics.OnEventStartProduct (prodAsset.productList [currentProduct], GetQuantity (prodAsset.productList [currentProduct]));

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// True only when there is at least one slot and none of them is empty.
	/// </summary>
	private bool IsFinishedQueueFull ()
	{
		for (int i = 0; i < finishedProducts.Count; i++) {
			if (finishedProducts [i] < 0) {
				return false;
			}
		}

		return finishedProducts.Count > 0;
	}

	/// <summary>
	/// Moves a product into the first free slot once start plus duration is strictly before now,
	/// and advances the start time by the duration.
	/// </summary>
	private bool FinishCurrentProduct ()
	{
		if (currentProduct >= 0) {
			if ((currentProductStartTime + currentProductDuration) < TimeManager.UtcTime) {
				for (int i = 0; i < slotSize; i++) {
					if (finishedProducts [i] < 0) {
						finishedProducts [i] = currentProduct;
						// For example, start 100, duration 50 at time 260: finished at 150, so the
						// next product starts at 150 and ends at 200, which the loop in OnUpdate
						// finishes too.
						currentProductStartTime += currentProductDuration;
						currentProduct = -1;
						return true;
					}
				}
			}
		}

		return false;
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();

		// Modifiers return to their defaults at the start of every update, so quantities use the
		// base values unless something sets the modifiers again.
		foreach (var productionProductModifier in productionProductModifiers.Values) {
			productionProductModifier.Reset ();
		}
			
		if (IsSuspended) {
			return;
		}
			
		bool save = false;
		newWasFinishedQueueFull = IsFinishedQueueFull ();

		// Notifications are paused or resumed only when the full state changes, not on every
		// frame.
		if (m_wasFinishedQueueFull != newWasFinishedQueueFull) {
			m_wasFinishedQueueFull = newWasFinishedQueueFull;

			if (m_wasFinishedQueueFull) {
				if (LocalNotificationManager.Instance != null) {
					LocalNotificationManager.Instance.PauseProductionNotifications (this);
				}
			} else { 
				if (LocalNotificationManager.Instance != null) {
					LocalNotificationManager.Instance.UnpauseProductionNotifications (this);
				}
			}
		}

		if (currentProduct >= 0) {
			if (WasFinishedQueueFull) {
				// While every slot is taken, the pause start is recorded once and products are not
				// finished.
				if (currentProductPausedTime <= 0) {
					// start pause production
					currentProductPausedTime = TimeManager.UtcTime;
					save = true;
				}
			} else {
				if (currentProductPausedTime > 0) {
					// stop pause production
					currentProductPausedTime = -1;					
					save = true;
				}

				// Finishes and starts as many products as time allows, handling several
				// completions in one update after a long absence.
				while (FinishCurrentProduct ()) {
					StartNextProduct (false);
					if (m_refreshDelegate != null) {
						m_refreshDelegate ();
					}
					save = true;
				}
			}
		} else {
			if (StartNextProduct (true)) {
				if (m_refreshDelegate != null) {
					m_refreshDelegate ();
				}

				save = true;
			}
		}

		if (save) {
			SaveBuilding ();
		}

		if (currentProduct >= 0) {
			var prodAsset = asset as BuildingComponentAsset_Production;
			var prod = prodAsset.productList [currentProduct];

			buildingInstance.model.ShowIcon (false);
			buildingInstance.model.ShowProgressBar (true);
			// Progress fraction: 30 elapsed out of 120 shows 0.25.
			buildingInstance.model.SetProgressBuildingMesh ((float)((TimeManager.UtcTime - currentProductStartTime) / (double)currentProductDuration));
			buildingInstance.model.SetProgressBarText (Util.DurationToString ((int)(currentProductStartTime + currentProductDuration - TimeManager.UtcTime)));
		} else {
			buildingInstance.model.ShowProgressBar (false);

			if (finishedProducts [0] >= 0) {
				var prodAsset = asset as BuildingComponentAsset_Production;
				var prod = prodAsset.productList [finishedProducts [0]];

				buildingInstance.model.ShowIcon (true);
			} else {
				buildingInstance.model.ShowIcon (false);
			}
		}
	}

	/// <summary>
	/// Charges the skip cost and moves the start time back so the product ends one time unit after
	/// its original start; for example start 1000, duration 300 becomes 701, ending at 1001.
	/// </summary>
	public void OnSkip ()
	{
		if (currentProduct < 0) {
			return;
		}
		var prodAsset = asset as BuildingComponentAsset_Production;
		var prodData = prodAsset.productList [currentProduct];
		if (LocalNotificationManager.Instance != null) {
			LocalNotificationManager.Instance.CancelProductionNotification (this);
		}
		Statistics.OnEventSpeedUpProduct (prodData.product, GetQuantity (prodData), prodData.skipCost.product, prodData.skipCost.amount);
		StorageManager.Instance.DeductCost (prodData.skipCost);
		currentProductStartTime -= (currentProductDuration - 1);
		// OnUpdate finishes the product straight away unless all finished slots are taken.
		OnUpdate ();
		SaveBuilding ();
	}

	public void OnPurchaseQueueSlot ()
	{
		var prodAsset = asset as BuildingComponentAsset_Production;
		// Costs are indexed by purchases made so far: starting size 2 and current size 3 charges
		// the second entry.
		StorageManager.Instance.DeductCost (prodAsset.queueExpansionCost [queueSize - prodAsset.startQueueSize]);
		queueSize++;
		queuedProducts.Add (-1);
		SerializationManager.Instance.SerializeData (new SerializationData_Building (buildingInstance));
		Statistics.OnEventGeneric(28);
	}

	public void OnPurchaseFinishedSlot ()
	{
		var prodAsset = asset as BuildingComponentAsset_Production;
		StorageManager.Instance.DeductCost (prodAsset.slotsExpansionCost [slotSize - prodAsset.startFinishedSlots]);
		slotSize++;
		finishedProducts.Add (-1);
		SerializationManager.Instance.SerializeData (new SerializationData_Building (buildingInstance));
		Statistics.OnEventGeneric(29);
	}

	public int GetQuantity (BuildingComponentAsset_Production.ProductData assetProdData)
	{
		ProductionProductModifier modifier = null;
		productionProductModifiers.TryGetValue (assetProdData.product, out modifier);
		if (modifier == null) {
			return assetProdData.quantity;
		}

		float m = Mathf.Max (modifier.quantityExclusiveMultiplier, modifier.quantityMultiplier);
		return Mathf.RoundToInt (m * assetProdData.quantity);
	}

}
