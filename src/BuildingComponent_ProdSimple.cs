/*
 * Runs a single-product production timer for a building. Each cycle yields the asset's full
 * main-product amount once the production time has passed since startTime, and nothing before
 * that. Per-frame OnUpdate runs OnUpdateProduction, which toggles the build animation and the
 * IsWorking flag, fires a can-collect event and keeps the selection timer current. A tap or direct
 * Collect call stores the main product, the proportional extra products and an optional gasha
 * item, then restarts the cycle. Save/load and suspend keep the cycle's position by storing
 * startTime and elapsedTime.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponent_ProdSimple : BuildingComponent
{
	/// <summary>
	/// Time at which the current cycle began, in TimeManager.UtcTime units; readiness is measured
	/// as UtcTime minus this value.
	/// </summary>
	public double startTime;
	public bool canProduce = true;
	private bool bStopped = false;
	/// <summary>
	/// Time since startTime, recomputed on every production update and frozen while suspended, so
	/// resuming can rebuild startTime from it.
	/// </summary>
	public double elapsedTime = 0;
	private bool setIcon = false;
	private bool stopping = false;
	[UnityEngine.HideInInspector]
	public bool disabled = false;
	public bool hasCollected = true;
	private bool nowStopping = true;
	private bool isSelected = false;
	/// <summary>
	/// 0 means the building is still on its first cycle, which uses firstProductProductionTime
	/// unless that is -1; ResetFirstCycle sets it to -1.
	/// </summary>
	private int isFirstCycle = 0;
	private double storedServerTime;
	/// <summary>
	/// Everything stored by the latest successful Collect, rebuilt on each one and sent to the
	/// analytics event.
	/// </summary>
	private List<ProductAmount> collectedProducts = new List<ProductAmount> ();

	public BuildingComponent_ProdSimple ()
	{
		
	}

	private BuildingComponentAsset_ProdSimple ProdSimpleAsset {
		get {
			return asset as BuildingComponentAsset_ProdSimple;
		}
	}

	public bool IsSelected {
		get {
			return isSelected;
		}

		set {
			isSelected = value;
		}
	}

	public override string GetComponentName ()
	{
		return "prodsimple";
	}

	/// <summary>
	/// Expects "startTime,elapsedTime,isFirstCycle", for example "1000.5,30,0"; missing trailing
	/// fields keep their current values.
	/// </summary>
	public override void LoadFromString (string strVal)
	{
		base.LoadFromString (strVal);

		string[] split = strVal.Split (',');
		if (split == null) {
			return;
		}

		if (split.Length > 0) {
			startTime = Util.ParseDouble (split [0]);
		}
		if (split.Length > 1) {
			elapsedTime = Util.ParseDouble (split [1]);
		}
		if (split.Length > 2) {
			isFirstCycle = Util.ParseInt (split [2]);
		}
		// OnUpdateProduction recomputes elapsedTime from the loaded startTime before the check
		// below, so the loaded elapsedTime does not survive this call.
		OnUpdateProduction ();

		if (elapsedTime <= 0) {
			// Same first-cycle rule as GetProductionTime: with isFirstCycle 0 and
			// firstProductProductionTime 20 the limit is 20, otherwise productionTime.
			int productionTime = (isFirstCycle == 0 && ProdSimpleAsset.firstProductProductionTime != -1) ? ProdSimpleAsset.firstProductProductionTime : ProdSimpleAsset.productionTime;
			if (TimeManager.UtcTime - startTime < productionTime) {			
				buildingInstance.model.startAnimationEvent ();
			}
		} else {
			// Marking the animation stopped lets the next OnStartAnimation restart it and reset
			// startTime.
			bStopped = true;
		}
	}

	public override string SaveToString ()
	{
		string strVal = "";

		// A suspended building saves an empty string, so its cycle position is not written.
		if (!this.IsSuspended) {
			System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.InvariantCulture;
			strVal = startTime.ToString (culture) + "," + elapsedTime.ToString (culture) + "," + isFirstCycle;
		}

		return strVal;
	}



	public override void OnFinishBuilding ()
	{
		base.OnFinishBuilding ();
		// bStopped is set so that OnStartAnimation below starts the animation and resets startTime
		// again.
		startTime = TimeManager.UtcTime;
		bStopped = true;
		OnStartAnimation ();
		IsSelected = false;
		if (ProdSimpleAsset.isTokenBuilding) {
			BuildingManager.Instance.tokenBuilding = buildingInstance;
			LocalNotificationManager.Instance.ScheduleSimpleNotification(ProdSimpleAsset.productionTime, "0", LocalNotificationManager.NotificationType.TokenReady);
		}
	}

	/// <summary>
	/// Starts the production animation only when it is flagged as stopped, and restarts the cycle
	/// clock at the same moment.
	/// </summary>
	private void OnStartAnimation ()
	{
		if (disabled) {
			return;
		}

		if (IsSuspended) {
			return;
		}

		if (bStopped) {
			buildingInstance.model.startAnimationEvent ();			
			bStopped = false;
			startTime = TimeManager.UtcTime;
		}
	}


	/// <summary>
	/// All-or-nothing: returns 0 until a full production time has passed and then the whole
	/// main-product amount, never a partial quantity.
	/// </summary>
	public int GetCurrentAmount ()
	{
		if (disabled) {
			return 0;
		}

		if (this.IsSuspended) {
			return 0;
		}
		// With the debug flag, more than 5 elapsed time units is enough for a full batch, whatever
		// the real production time.
		if (MainGameObject.Instance.debugProductionTime) {
			if (elapsedTime > 5) {
				return ProdSimpleAsset.mainProduct.amount;
			}
		}

		int productionTime = GetProductionTime (ProdSimpleAsset);

		if ((TimeManager.UtcTime - startTime) >= productionTime) {
			return ProdSimpleAsset.mainProduct.amount;
		}
		return 0;
	}

	/// <summary>
	/// Takes the asset as a parameter but reads isFirstCycle from this instance.
	/// </summary>
	public int GetProductionTime (BuildingComponentAsset_ProdSimple prodSimpleAsset)
	{
		return ((isFirstCycle == 0 && prodSimpleAsset.firstProductProductionTime != -1) ? prodSimpleAsset.firstProductProductionTime : prodSimpleAsset.productionTime);
	}

	private void OnUpdateImpl ()
	{
		if (IsSuspended) {
			return;
		}

		if (disabled) {
			return;
		}

		if (!canProduce) {
			return;
		}

		if (buildingInstance.IsBuilding ()) {
			return;
		}

		OnUpdateProduction ();
	}

	/// <summary>
	/// When a batch is ready, OnCollectEvents fires once per ready period: nowStopping is cleared
	/// here and set again only when production resumes in the else branch.
	/// </summary>
	private void OnUpdateProduction ()
	{
		int crtAmount = GetCurrentAmount ();
		// GetStoredServerTime returns the current UTC time, so this is the time since the cycle
		// began.
		elapsedTime = GetStoredServerTime () - startTime;
		UpdateCollectTimer ();
		if (crtAmount >= ProdSimpleAsset.mainProduct.amount) {
			if (nowStopping) {
				nowStopping = false;
				OnCollectEvents ();
			}

			OnAnimationEnd ();
			buildingInstance.IsWorking = false;
		} else {
			OnStartAnimation ();
			setIcon = false;
			nowStopping = true;
			buildingInstance.IsWorking = true;
		}
	}
		
	/// <summary>
	/// Remaining seconds shown on the selection timer; for example 60 production time minus 45
	/// elapsed shows 15, and the value goes negative once the batch is overdue.
	/// </summary>
	private void UpdateCollectTimer ()
	{
		if (IsSelected) {
			buildingInstance.model.SetCollectTimerSeconds ((float)(GetProductionTime (ProdSimpleAsset) - elapsedTime));
		}
	}

	public virtual void OnCollectEvents ()
	{
		EventManager.TriggerEvent (EventManager.EventTypes.BUILDING_CAN_COLLECT, buildingInstance);
	}

	private double GetStoredServerTime ()
	{
		return TimeManager.UtcTime;
	}

	private double CheckCheatingBastart ()
	{
		bool isCheating = false;
		double timeSinceLastUpdate = TimeManager.UtcTime - storedServerTime;
		if (!timeSinceLastUpdate.Equals (0)) {
			isCheating = true;
		}
		return timeSinceLastUpdate;
	}


	public override void OnUpdate ()
	{
		base.OnUpdate ();
		
		if (IsSuspended) {
			return;
		}

		// A disabled building hides any visible icon every frame and skips production.
		if (disabled) {
			if (buildingInstance.model.IsIconVisible ()) {
				buildingInstance.model.ShowIcon (false);
			}
			return;
		}

		OnUpdateImpl ();
	}


	/// <summary>
	/// Extra amounts scale with the collected share of the nominal amount using integer division;
	/// extra 3, collected 10, nominal 10 checks space for 3.
	/// </summary>
	public bool CanStoreExtraProducts (int crtAmount, int nominalAmount)
	{
		foreach (var extraProductData in ProdSimpleAsset.extraProducts) {
			if (!StorageManager.Instance.CanStoreProduct (extraProductData.product, extraProductData.amount * crtAmount / nominalAmount)) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// A gasha asset on the building overrides the global one from GameplayManager.
	/// </summary>
	private CollectGashaAsset GetCollectGashaAsset ()
	{
		return (ProdSimpleAsset.gashaAsset != null) ? ProdSimpleAsset.gashaAsset : GameplayManager.Instance.collectGashaAsset;
	}

	/// <summary>
	/// Collection happens only when storage can take the main product and every scaled extra
	/// product; otherwise nothing changes apart from stopping and the first-cycle reset.
	/// </summary>
	public void Collect (bool hasAnimation = true)
	{
		stopping = false;
		int currentAmount = GetCurrentAmount ();
		// Runs before the storage check, so a collect that fails for lack of space still ends the
		// first-cycle timing in normal state.
		ResetFirstCycle ();
		if (StorageManager.Instance.CanStoreProduct (ProdSimpleAsset.mainProduct.product, currentAmount)
		    && CanStoreExtraProducts (currentAmount, ProdSimpleAsset.mainProduct.amount)) {
			collectedProducts.Clear ();
			// The new cycle starts at the collect moment, not when the previous batch became
			// ready.
			startTime = TimeManager.UtcTime;
			StorageManager.Instance.StoreProduct (ProdSimpleAsset.mainProduct.product, currentAmount, false);
			Statistics.OnEventCollectProduct (ProdSimpleAsset.mainProduct.product, currentAmount, Statistics.ProductOpType.produce, buildingInstance.buildingAsset);
			collectedProducts.Add (new ProductAmount (ProdSimpleAsset.mainProduct.product, currentAmount));
			List<ProductAmount> productsToShow = new List<ProductAmount> ();
			productsToShow.Add (new ProductAmount (ProdSimpleAsset.mainProduct.product, currentAmount));
			foreach (var extraProductData in ProdSimpleAsset.extraProducts) {
				// Same scaling as CanStoreExtraProducts; a result of 0 is still passed to storage
				// and statistics but is not shown or recorded.
				int amount = extraProductData.amount * currentAmount / ProdSimpleAsset.mainProduct.amount;
				StorageManager.Instance.StoreProduct (extraProductData.product, amount, false);
				Statistics.OnEventCollectProduct (extraProductData.product, amount, Statistics.ProductOpType.produce);
				
				if (amount > 0) {
					productsToShow.Add (new ProductAmount (extraProductData.product, amount));
					collectedProducts.Add (new ProductAmount (extraProductData.product, amount));
				}
			}
			// The bonus gasha roll happens only for a full nominal batch, and is skipped when its
			// item does not fit in storage.
			if (currentAmount == ProdSimpleAsset.mainProduct.amount) {
				CollectGashaAsset collectGashaAsset = GetCollectGashaAsset ();
				if (collectGashaAsset != null) {
					ProductAmount collectGashaProduct = collectGashaAsset.GetNewItem ();
					if (collectGashaProduct != null && StorageManager.Instance.CanStoreProduct (collectGashaProduct.product, collectGashaProduct.amount)) {
						StorageManager.Instance.StoreProduct (collectGashaProduct.product, collectGashaProduct.amount, false);
						productsToShow.Add (collectGashaProduct);
						collectedProducts.Add (new ProductAmount (collectGashaProduct.product, collectGashaProduct.amount));
					}
				}
			}

			if (NWPDDNA.Instance) {
				NWPDDNA.Instance.SendCollectProductFromBuildingsEvent(buildingInstance.buildingAsset, collectedProducts);
			}
				
			SerializationManager.Instance.SerializeData (new SerializationData_Building (buildingInstance));
			buildingInstance.model.ShowIcon (false);	
			// ShowIcon is called earlier with true, so the collect path must hide the icon and
			// restart the animation itself.
			OnStartAnimation ();
			hasCollected = true;
			if (hasAnimation) {
				StartCoroutine (DisplayHudItems (productsToShow, null));
			}
			if (ProdSimpleAsset.isTokenBuilding) {
				LocalNotificationManager.Instance.ScheduleSimpleNotification(ProdSimpleAsset.productionTime, "0", LocalNotificationManager.NotificationType.TokenReady);
			}
			EventManager.TriggerEvent (EventManager.EventTypes.BUILDING_COLLECTED, buildingInstance);
		}
	}

	private void ResetFirstCycle ()
	{
		if (buildingInstance.currentState == BuildingManager.Instance.buildingStates.normalState.stateId.Value) { // reset first cycle only if normal state
			isFirstCycle = -1;
		}
	}

	/// <summary>
	/// Taps collect only in the normal building state, while not suspended and while production is
	/// allowed; any other case reports the tap as unhandled.
	/// </summary>
	public override bool ProcessTap ()
	{
		if (buildingInstance.currentState != BuildingManager.Instance.buildingStates.normalState.stateId.Value) {
			return false;
		}
		
		if (IsSuspended) {
			return false;
		}
		
		if (!canProduce) {
			return false;
		}

		if (CanCollect ()) {
			Collect ();
			return true;
		}

		return false;
	}

	public bool CanCollect ()
	{
		int drawAmount = GetCurrentAmount ();
		// Both conditions are needed: amountForIcon may be 0 or negative, yet an empty building
		// still must not collect.
		return (drawAmount > 0 && drawAmount >= ProdSimpleAsset.amountForIcon);
	}

	public override void OnCreate (BuildingComponentAsset _asset)
	{
		base.OnCreate (_asset);		
		//prepare for an animation so we don't start an icon bounce animation before the animation is finished
		buildingInstance.model.RegisterAnimationDelegate (OnAnimationEnd);
		startTime = TimeManager.UtcTime;

		// A token building registers itself with BuildingManager and starts with production
		// blocked.
		if (ProdSimpleAsset.isTokenBuilding) {
			BuildingManager.Instance.tokenBuilding = buildingInstance;
			canProduce = false;
		}
	}

	/// <summary>
	/// Each tutorial delegate runs at most once: it is cleared right after being invoked, and only
	/// when the icon first appears.
	/// </summary>
	private void ShowIcon ()
	{
		if (!buildingInstance.model.IsIconVisible ()) {
			if (TutorialManager.Instance.collectAvailableTutorialDelegate != null) {
				TutorialManager.Instance.collectAvailableTutorialDelegate ();
				TutorialManager.Instance.collectAvailableTutorialDelegate = null;
			}
			
			if (TutorialManager.Instance.onCoinsReadyDelegate != null) {
				TutorialManager.Instance.onCoinsReadyDelegate ();
				TutorialManager.Instance.onCoinsReadyDelegate = null;
			}
		}
		
		// While selected, the collect timer occupies the model, so the icon is only toggled for
		// unselected buildings; the sprite is still set.
		if (!IsSelected) {
			buildingInstance.model.ShowIcon (true);
		}

		buildingInstance.model.SetIcon (buildingInstance.model.BuildingPlate.buildingPlateAsset.simpleProdBkgSprite);
	}
	
	/// <summary>
	/// Called by the model when an animation finishes, and also directly from OnUpdateProduction
	/// each frame while a batch is ready.
	/// </summary>
	public void OnAnimationEnd ()
	{
		//after an animation is finished show the icon if amount is available
		if (GetCurrentAmount () >= ProdSimpleAsset.amountForIcon) {
			setIcon = true;
			ShowIcon ();
			bStopped = true;
		} else {
			buildingInstance.model.startAnimationEvent ();	
			bStopped = false;
		}	
	}

	public override string GetText ()
	{
		if (disabled) {
			return "";
		}

		if (IsSuspended) {
			return "";
		}

		int productionTime = ((isFirstCycle == 0 && ProdSimpleAsset.firstProductProductionTime != -1) ? ProdSimpleAsset.firstProductProductionTime : ProdSimpleAsset.productionTime);
		// Remaining time in hundredths; 2.345 left becomes 234, giving "2.34s".
		int duration = Mathf.RoundToInt ((float)(((double)(startTime + productionTime) - TimeManager.UtcTime) * 100.0));
		int sec = duration / 100;
		int ms = duration % 100;
		// Handles overdue time: -125 hundredths gives sec -1, ms -25, adjusted to sec -2, ms 75,
		// so the value still adds up to -1.25.
		if (ms < 0) {
			ms += 100;
			sec--;
		}
		return "(" + GetCurrentAmount ().ToString () + ": " + sec + "." + ms + "s)";
	}

	/// <summary>
	/// Called for both directions; IsSuspended already holds the new state when this runs.
	/// </summary>
	public override void OnSuspend ()
	{
		if (IsSuspended) {
			if (!bStopped) {
				buildingInstance.model.stopAnimationEvent ();
			}

			if (elapsedTime <= 0) {
				// Freezes progress at suspension unless elapsedTime already holds a positive
				// value.
				elapsedTime = TimeManager.UtcTime - startTime;
			}
		} else {
			if (canProduce) {
				// Shifts startTime so the frozen progress carries over: elapsed 30 resumed at time
				// 1000 gives startTime 970.
				startTime = TimeManager.UtcTime - elapsedTime;
			}

			if (bStopped) {
				if (!stopping) {
					if (TimeManager.UtcTime - startTime < ProdSimpleAsset.productionTime) {
						buildingInstance.model.startAnimationEvent ();
						bStopped = false;
					}
				}
			}
		}

		// Saves after either transition unless the building is being placed or the asset opts out.
		if (!IsPlacing && !ProdSimpleAsset.ignoreSaveOnSuspend) {
			buildingInstance.Save ();
		}
	}

	public override void OnSelected (bool bSelected)
	{
		IsSelected = bSelected;
		if (bSelected) {
			if (GameplayManager.Instance != null && BuildingManager.Instance != null) {
				// When both managers exist, the timer is not shown during placement or outside the
				// normal state; IsSelected is still recorded.
				if (IsPlacing || buildingInstance.GetCurrentStateId () != BuildingManager.Instance.buildingStates.normalState.stateId.Value) {
					return;
				}
			}
		
			if (!IsSuspended) {
				ShowCollectTimerProgress ();
				UpdateCollectTimer ();
			}
		} else {
			if (!IsSuspended) {
				HideCollectTimerProgress ();
			}
		}
	}

	private void HideCollectTimerProgress ()
	{
		buildingInstance.model.HideCollectTimerProgress ();
	}
	
	private void ShowCollectTimerProgress ()
	{
		buildingInstance.model.ShowCollectTimerProgress ();
		buildingInstance.model.SetIcon (buildingInstance.model.BuildingPlate.buildingPlateAsset.simpleProdTimerFadedBkgSprite);
	}

	public override void OnUpgrade (BuildingComponent otherComponent)
	{
		base.OnUpgrade (otherComponent);
		// Upgrades and downgrades end first-cycle timing, but only when the building is in normal
		// state.
		ResetFirstCycle ();
	}

	public override void OnDowngrade (BuildingComponent otherComponent)
	{
		base.OnDowngrade (otherComponent);
		ResetFirstCycle ();
	}
}
