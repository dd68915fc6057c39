/// <summary>
/// A level raised in place, without a new building, for the asset's cost of the next level; the
/// level counts from 0 and the last listed cost is the last level.
/// </summary>
public class BuildingComponent_EndlessUpgrade : BuildingComponent
{
	private int m_level = 0;

	BuildingComponentAsset_EndlessUpgrade endlessUpgradeAsset { get { return asset as BuildingComponentAsset_EndlessUpgrade; } }

	public override string GetComponentName()
	{
		return "endlessUpgrade";
	}

	public override string SaveToString()
	{
		return m_level.ToString();
	}

	public override void LoadFromString(string strVal)
	{
		m_level = Util.ParseInt(strVal);
	}

	public override int GetLevel()
	{
		return m_level;
	}

	/// <summary>
	/// Cost of the next level; null at the last level.
	/// </summary>
	public Cost GetUpgradeCost()
	{
		if (endlessUpgradeAsset.MaxLevel(m_level + 1))
		{
			return null;
		}
		return endlessUpgradeAsset.GetCostPerLevel(m_level + 1);
	}

	/// <summary>
	/// Pays the goods held of the cost and the premium price of those missing (the player accepted
	/// buying them when StorageManager.TestConvertProducts asked); with all goods held that is the cost.
	/// </summary>
	public void DoUpgrade()
	{
		Cost cost = GetUpgradeCost();
		if (cost == null)
		{
			return;
		}
		System.Collections.Generic.List<ProductAmount> payment = StorageManager.Instance.GetProductsAvailable(cost.mainCosts);
		payment.Add(StorageManager.Instance.GetAlternateCost(cost.mainCosts));
		if (!StorageManager.Instance.DeductCost(payment))
		{
			WindowManager.Instance.messageBox.ShowMessageByAction(MessageBox.MessageActionType.InsufficientResources, new MessageBox.MessageBoxData(cost.mainCosts));
			return;
		}
		m_level++;
		SaveBuilding();
	}
}
