using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD's currency bar: coins, gems and population, the token shop popup, and the reward icons
/// that fly from the screen to their currency or to the storage display.
/// </summary>
public class TopBar : Gfx2DComponent
{
	/// <summary>
	/// Where the reward icons of a product fly to.
	/// </summary>
	[System.Serializable]
	public class TargetItem
	{
		public ProductAsset product;

		public Gfx2DRect target;
	}

	public ProductAsset coinsAsset;
	public ProductAsset gemsAsset;
	public ProductAsset populationAsset;

	public Gfx2DRect coinsItem;
	public Gfx2DRect gemsItem;
	public Gfx2DRect populationItem;

	public Gfx2DMesh_Text coinsText;
	public Gfx2DMesh_Text gemsText;
	public Gfx2DMesh_Text populationText;

	public BuyTokenPopup buyTokenWindow;

	public List<TargetItem> rewardTargetList;

	/// <summary>
	/// Where products without a target in rewardTargetList fly to.
	/// </summary>
	public Gfx2DRect storageTarget;

	public RewardHudItem rewardHudItemPrefab;

	public Gfx2DRect rewardHudItemHolder;

	List<RewardHudItem> m_hudItemPool = new List<RewardHudItem>();
	List<RewardHudItem> m_storageItems = new List<RewardHudItem>();

	/// <summary>
	/// Reward icons still flying to the storage display.
	/// </summary>
	public int storageTargetCount
	{
		get { return m_storageItems.Count; }
	}

	/// <summary>
	/// Shows the stored coins and gems; the population text is set by CharacterManager.
	/// </summary>
	public void Refresh()
	{
		coinsText.SetText(StorageManager.Instance.GetStorageItemAmount(coinsAsset).ToString());
		gemsText.SetText(StorageManager.Instance.GetStorageItemAmount(gemsAsset).ToString());
	}

	/// <summary>
	/// Returns an idle icon of the pool, or a new one; it stays hidden until its Set.
	/// </summary>
	public RewardHudItem AcquireHudItem()
	{
		RewardHudItem item = m_hudItemPool.Find(x => !x.gameObject.activeSelf);
		if (item == null)
		{
			item = Instantiate(rewardHudItemPrefab);
			item.Rect2D.SetParent(rewardHudItemHolder);
			item.transform.localScale = Vector3.one;
			item.gameObject.SetActive(false);
			m_hudItemPool.Add(item);
		}
		return item;
	}

	public void DisposeHudItem(RewardHudItem item)
	{
		item.gameObject.SetActive(false);
		m_storageItems.Remove(item);
	}

	/// <summary>
	/// Flies the reward from startPoint (canvas position) to its currency, or to the storage
	/// display, which then counts the arriving amount up.
	/// </summary>
	public void DisplayReward(ProductAmount reward, Vector2 startPoint)
	{
		RewardHudItem item = AcquireHudItem();
		TargetItem target = rewardTargetList.Find(x => x.product.id == reward.product.id);
		if (target != null)
		{
			item.Set(reward, startPoint, target.target.position);
			return;
		}
		MainGameObject.Instance.hudObject.storageDisplay.Show(reward.amount);
		m_storageItems.Add(item);
		item.Set(reward, startPoint, storageTarget.position);
	}
}
