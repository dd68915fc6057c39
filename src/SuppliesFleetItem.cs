/*
 * Shows one supply slot in the fleet list: the vehicle's idle, on-order or order-complete icon, a
 * countdown while an order is on its way, or a buy or locked background for a slot without a
 * vehicle. RefreshContent reads the slot's vehicle into a field that Select, AnimateIcon,
 * CanSelect and the per-frame countdown all rely on. Select swaps the backgrounds and timer
 * colours, and AnimateIcon starts the icon animation only for an idle vehicle shown with the
 * unselected background.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DorlaBex.UI;
using System;
public class SuppliesFleetItemData : Gfx2DListItemData
{
	public int slotId;
}

public class SuppliesFleetItem : Gfx2DListItem
{
	public SuppliesFleetItemBkgHelper selectedBkg;
	public SuppliesFleetItemBkgHelper unselectedBkg;

	public TextColors selectedOrderTimeColors;
	public TextColors unselectedOrderTimeColors;

	public GameObject buyNewSlotBkg;
	public Gfx2DRect vehicleIconLayer;
	public Gfx2DMesh_Sprite vehicleIcon;
	public GameObject returnTimerLayer;
	public Gfx2DMesh_Text returnTimeText;
	public GameObject orderCompleteLayer;
	public GameObject slotLockedLayer;
	public Gfx2DMesh_Text lockedLevelText;

	[Header("Settings For Vehicle Icon Animator")]
	public Animator iconAnimator;
	public float minOffsetTime = 0;
	public float maxOffsetTime = 4f;
	private Animator cachedIconAnim;

	/// <summary>
	/// Looks up the Animator on iconAnimator's object once and reuses it afterwards.
	/// </summary>
	private Animator CachedAnimator()
	{
		if(cachedIconAnim == null)
		{
			cachedIconAnim = iconAnimator.GetComponent<Animator>();
		}
		return cachedIconAnim;
	}

	private Vehicle vehicle;

	/// <summary>
	/// Last whole remaining time shown; -1 until an order countdown is first computed.
	/// </summary>
	private int lastTimeLeft = -1;


	public override void Select(bool bSelect)
	{
		bool visibleRect = false;
		SuppliesFleetItemData itemData = data as SuppliesFleetItemData;
		if(itemData == null)
		{
			Util.Assert(false, "SuppliesFleetItem with SuppliesFleetItemData null. Should not happen!");
			return;
		}

		Vehicle itemVehicle = SupplyManager.Instance.GetVehicle(itemData.slotId);
		// The vehicle frame background is shown only when the slot holds a vehicle with an asset.
		visibleRect = itemVehicle != null && itemVehicle.vehicleAsset != null;


		selectedBkg.SetActive(bSelect, visibleRect);
		unselectedBkg.SetActive(!bSelect, visibleRect);

		returnTimeText.SetColors(bSelect ? selectedOrderTimeColors : unselectedOrderTimeColors);
		StartCoroutine(AnimateIcon());
		base.Select(bSelect);
	}

	/// <summary>
	/// The animator is disabled before the refresh, so a reused item does not keep animating;
	/// AnimateIcon re-enables it later if the vehicle is idle.
	/// </summary>
	public override void SetItem(Gfx2DListItemData itemData)
	{
		base.SetItem(itemData);
		iconAnimator.GetComponent<Animator>().enabled = false;
		orderCompleteLayer.SetActive(false);
		RefreshContent();
	}

	public System.Collections.IEnumerator AnimateIcon()
	{
		// Waits one frame before checking, so the background activity set by Select is in effect.
		yield return null;
		bool canActivate = vehicle != null && !vehicle.HasProducts() && unselectedBkg.isActiveAndEnabled;
		if(canActivate)
		{
			if(CachedAnimator().enabled)
			{
				// An animation that is already running is left alone, without a new delay.
				yield break;
			}
			// A random delay between minOffsetTime and maxOffsetTime staggers when the icons of
			// idle vehicles start.
			float offsetTime = UnityEngine.Random.Range(minOffsetTime, maxOffsetTime);
			yield return new WaitForSeconds(offsetTime);

			CachedAnimator().enabled = true;
		}
		else
		{
			CachedAnimator().enabled = false;
		}
	}

    public void SetVehicleIcons(Sprite sprite)
    {
        vehicleIconLayer.gameObject.SetActive(false);
        if (sprite != null)
        {
            vehicleIconLayer.gameObject.SetActive(true);
            vehicleIcon.SetSprite(sprite);
        }
    }

	/// <summary>
	/// Picks what the item shows from the slot's state, after first hiding the timer, buy and
	/// locked layers.
	/// </summary>
	public override void RefreshContent()
	{
		SuppliesFleetItemData itemData = data as SuppliesFleetItemData;
		if(itemData == null)
		{
			Util.Assert(false, "SuppliesFleetItem with SuppliesFleetItemData null. Should not happen!");
			return;
		}

		returnTimerLayer.SetActive(false);
		buyNewSlotBkg.SetActive(false);
		slotLockedLayer.SetActive(false);
		vehicle = SupplyManager.Instance.GetVehicle(itemData.slotId);
		if (vehicle != null && vehicle.vehicleAsset != null)
		{
			if (vehicle.HasProducts() == true)
			{
                if (vehicle.ReadyForCollect() == true)
                {
                    SetVehicleIcons(vehicle.vehicleAsset.visualAsset.spriteOrderComplete);
                    if (orderCompleteLayer.activeInHierarchy == false)
                    {
                        orderCompleteLayer.SetActive(true);
                    }
                }
                else
                {
                    SetVehicleIcons(vehicle.vehicleAsset.visualAsset.spriteOnOrder);
                    returnTimerLayer.SetActive(true);
                    // Remaining time is start time plus total product duration minus the current
                    // UTC time, truncated to int.
                    lastTimeLeft = (int)((vehicle.startTime + SupplyManager.Instance.GetProductDuration(vehicle.productList)) - TimeManager.UtcTime);
                    returnTimeText.SetText(Util.DurationToString(lastTimeLeft));
                }
			}
			else
			{
				orderCompleteLayer.SetActive(false);
				SetVehicleIcons(vehicle.vehicleAsset.visualAsset.sprite);
			}
		}
		else
		{
			SetVehicleIcons(null);
			orderCompleteLayer.SetActive(false);
			int fleetStartAmount = SupplyManager.Instance.GetStartSlots();
			int slot = itemData.slotId;
			// An empty slot shows the buy background when SupplyManager allows buying it, and
			// otherwise the locked layer with its unlock level.
			bool canBuySlot = SupplyManager.Instance.CanBuySlot(slot);
			if(canBuySlot == true)
			{
				buyNewSlotBkg.SetActive(true);
			}
			else
			{
				slotLockedLayer.SetActive(true);
				lockedLevelText.SetText(SupplyManager.Instance.GetUnlockLevelForSlot(slot).ToString());
			}
		}

		StartCoroutine(AnimateIcon());

		Rect2D.RefreshLayout();
	}

	/// <summary>
	/// Only slots that had a vehicle at the last RefreshContent can be selected.
	/// </summary>
	public override bool CanSelect()
	{
		SuppliesFleetItemData itemData = data as SuppliesFleetItemData;
		if(itemData == null)
		{
			return false;
		}
		if (vehicle != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Redraws the text only when the whole remaining time changes. From zero downwards, the text
	/// is left as it is and the building HUD refresh is requested on each change instead; the timer
	/// layer stays visible until the next RefreshContent.
	/// </summary>
	private void UpdateInOrder()
	{
		int remainingTime = (int)((vehicle.startTime + SupplyManager.Instance.GetProductDuration(vehicle.productList)) - TimeManager.UtcTime);
		if (remainingTime != lastTimeLeft)
		{
			lastTimeLeft = remainingTime;
			if (lastTimeLeft > 0)
			{
				returnTimeText.SetText(Util.DurationToString(lastTimeLeft));
			}
			else
			{
				BuildingManager.Instance.RefreshBuildingHud();
			}
		}
	}

	void Update()
	{
        // The return timer counts down while the vehicle is on its way.
        if (returnTimerLayer.activeSelf)
            UpdateInOrder();
    }

   
}
