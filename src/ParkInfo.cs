/*
 * Shows the park info tooltip with the player's level, an XP bar, an editable park name and the
 * rewards unlocked at the next level. Opening it hides the main HUD and its currencies, and Close
 * restores them. RefreshContent must run SetXpLevel first, because that step sets nextLevel for
 * the reward list.
 */
using UnityEngine;
using UnityEngine.Events;


using DorlaBex.Utils;
using DorlaBex.UI;

public class ParkInfo : MonoBehaviour
{
	public Gfx2DMesh_Text						curretLevel;
	public UIProgressBar						currentXPProgress;
	public Gfx2DListCtrl						rewardList;
	public Gfx2DMesh_Text						parkNameTxt;
	public KeyboardControllerComponent			parkNameKeyboardComp;

	/// <summary>
	/// Current level plus one, written by SetXpLevel.
	/// </summary>
	int nextLevel;
	TooltipWidget _tooltip;
	/// <summary>
	/// Looks up the TooltipWidget on this object on first use and caches it.
	/// </summary>
	TooltipWidget tooltip
	{
		get
		{
			if(_tooltip == null)
			{
				_tooltip = GetComponent<TooltipWidget>();
			}
			return _tooltip;
		}
	}

	bool menuOpened;

	/// <summary>
	/// Write-only sink for the name input; each value is stored and saved at once.
	/// </summary>
	public string OnFinishParkNameInput
	{
		set
		{
			GameplayManager.Instance.player.parkName = value;
			GameplayManager.Instance.player.Save();
		}
	}

	public void Open()
	{
		if (!menuOpened && !WindowManager.Instance.HasWindowOpened())
		{
			// A call while the main HUD reports open only closes that HUD; the info opens on a
			// later call.
			if (MainGameObject.Instance.hudObject.IsOpen())
			{
				MainGameObject.Instance.hudObject.Close();
				return;
			}

			if (BuildingManager.Instance.HasSelection())
			{
				BuildingMenu.Instance.Close();
				BuildingManager.Instance.UnselectCurrentBuilding();
			}
			
			parkNameTxt.SetText(GameplayManager.Instance.player.parkName);
			parkNameKeyboardComp.maxLength = GameplayManager.Instance.player.parkNameMaxLength;

			MainGameObject.Instance.hudObject.Hide();
			MainGameObject.Instance.hudObject.HideCurrenciesUI();
			tooltip.Open();
			menuOpened = true;

			if (WindowManager.Instance)
			{
				WindowManager.Instance.parkInfoOpened = true;
			}
		}
	}

	public void Close()
	{
		tooltip.Close();
		MainGameObject.Instance.hudObject.Restore();
		menuOpened = false;

		if (WindowManager.Instance)
		{
			WindowManager.Instance.parkInfoOpened = false;
		}
	}

	public void RefreshContent()
	{
		SetXpLevel();
		AddRewardElements(nextLevel);
	}

	/// <summary>
	/// Clears the list and then adds buildings before products, each one whose unlock level equals
	/// the given level.
	/// </summary>
	void AddRewardElements(int nextLevel)
	{
		BuilderAsset builderAsset = MainGameObject.Instance.mainDlcAsset.builderAsset;
		rewardList.Clear();

		foreach (var itemBuilding in builderAsset.buildingDic)
		{
			if (TestBuilding(itemBuilding.Value, nextLevel))
			{
				AddReward(itemBuilding.Value.uiSprite);
			}
		}

		foreach (var productItem in builderAsset.productList)
		{
			if (TestProduct(productItem, nextLevel))
			{
				AddReward(productItem.uiSprite);
			}
		}

		rewardList.Refresh();
	}

	void AddReward(Sprite sprite)
	{
		GfxMeshSpriteListItemData rewardItemData = new GfxMeshSpriteListItemData();
		rewardItemData.sprite = sprite;
		rewardList.AddItem(rewardItemData, false);
	}

	void SetXpLevel()
	{
		Player playerController = GameplayManager.Instance.player;

		int currentPlayerLevelXP = playerController.CurrentXP;
		int currLevelMinXp = playerController.LevelMinXP;
		int currLevelMaxXp = playerController.LevelMaxXP;

		nextLevel = playerController.CurrentLevel + 1;

		currentXPProgress.minValue = currLevelMinXp;
		currentXPProgress.maxValue = currLevelMaxXp;
		currentXPProgress.SetValue(currentPlayerLevelXP);

		curretLevel.SetText(playerController.CurrentLevel.ToString());
	}

	/// <summary>
	/// Only the first player-level restriction counts; buildings with no restrictions are never
	/// listed.
	/// </summary>
	bool TestBuilding(BuildingAsset buildingAsset, int iLevel)
	{
		BuildingComponentAsset_Build buildComponent = buildingAsset.GetSubAsset<BuildingComponentAsset_Build>();
		if (buildComponent != null && buildComponent.playerLevelRestrictions != null && buildComponent.playerLevelRestrictions.Count > 0)
		{
			return buildComponent.playerLevelRestrictions[0].playerLevel == iLevel;
		}

		return false;
	}

	bool TestProduct(ProductAsset product, int iLevel)
	{
		return product.GetUnlockCharacterLevel() == iLevel;
	}
}
