/*
 * Shows a confirmation box before a minigame, filled from MinigameProperties. It shows a
 * background, the selected building's name, instructions, the player's balance of the cost
 * product, the cost, and the rewards of the last reward tier after the level multiplier. Yes and
 * Cancel only raise the onClose event. Hiding and the Yes callback happen later in Closed, which
 * runs that callback only if pressedYes was set. Cancel runs its own delegate at once and restores
 * the HUD hidden in ShowMessage. AddTokens opens the buy-token window, and a coroutine waits for
 * it to close before refreshing the balance and the accept button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinigameMessageBox : MonoBehaviour
{
	[System.Serializable]
	public class Content
	{
		public Gfx2DMesh_Text instructionText;

		public Gfx2DMesh_Text titleText;

		public Gfx2DMesh_Text costText;

		public Gfx2DMesh_Text creditsText;

		public Gfx2DMesh_Sprite background;

		public Gfx2DButtonFast acceptButton;

		public Gfx2DListCtrlLite rewardsList;

		public Gfx2DMesh_Sprite minigameIcon;

		public List<Gfx2DMesh_Sprite> tokenIcons = new List<Gfx2DMesh_Sprite>();
	}

	public delegate void OnBtnDelegate();

	private OnBtnDelegate m_btnDelegateYes;

	private OnBtnDelegate m_btnDelegateCancel;

	public Gfx2DRect contentHolder;

	public Content content;

	public UnityEngine.Events.UnityEvent onClose;

	/// <summary>
	/// Cleared on each ShowMessage, set by OnYes and read by Closed to decide whether the Yes
	/// delegate runs.
	/// </summary>
	private bool pressedYes;

	private MinigameProperties props;

	public void Awake()
	{
		base.gameObject.SetActive(value: false);
	}

	public void OnClose()
	{
		if (onClose != null)
		{
			onClose.Invoke();
		}
	}

	public void AddTokens()
	{
		MainGameObject.Instance.topBar.buyTokenWindow.Open();
		Vector3 localPosition = MainGameObject.Instance.topBar.buyTokenWindow.transform.localPosition;
		// Keeps the window's x and y and sets its local z to -60.
		MainGameObject.Instance.topBar.buyTokenWindow.transform.localPosition = new Vector3(localPosition.x, localPosition.y, -60f);
		StartCoroutine(I_UpdateTokens());
	}

	private IEnumerator I_UpdateTokens()
	{
		while (MainGameObject.Instance.topBar.buyTokenWindow.gameObject.activeInHierarchy)
		{
			// Yielding 0 waits one frame, so the window's active state is checked once per frame.
			yield return 0;
		}
		content.creditsText.SetText(StorageManager.Instance.GetStorageProductAmount(props.minigameCost.product).amount.ToString());
		// Accept is interactive only when the stored amount is at least the cost. For example, a
		// balance of 3 and a cost of 5 disables it.
		if (StorageManager.Instance.GetStorageProductAmount(props.minigameCost.product).amount < props.minigameCost.amount)
		{
			content.acceptButton.SetInteractive(false, true);
		}
		else
		{
			content.acceptButton.SetInteractive(true, true);
		}
	}

	public void Closed()
	{
		base.gameObject.SetActive(value: false);
		if (pressedYes && m_btnDelegateYes != null)
		{
			m_btnDelegateYes();
		}
	}

	public void OnYes()
	{
		OnClose();
		pressedYes = true;
	}

	public void OnCancel()
	{
		OnClose();
		if (m_btnDelegateCancel != null)
		{
			m_btnDelegateCancel();
		}
		MainGameObject.Instance.hudObject.Restore();
	}

	public void ShowMessage(MinigameProperties minigameProperties, OnBtnDelegate btnDelegateYes, OnBtnDelegate btnDelegateCancel)
	{
		props = minigameProperties;
		pressedYes = false;
		MainGameObject.Instance.messageBoxCamera.gameObject.SetActive(value: true);
		base.gameObject.SetActive(value: true);
		GetComponent<Gfx2DRect>().RefreshLayout();
		MainGameObject.Instance.hudObject.Hide();
		content.background.SetSprite(minigameProperties.messageBoxProps.background);
		content.titleText.SetText(BuildingManager.Instance.m_selectedBuilding.buildingAsset.displayName);
		content.instructionText.SetText(minigameProperties.messageBoxProps.instructions);
		content.creditsText.SetText(StorageManager.Instance.GetStorageProductAmount(minigameProperties.minigameCost.product).amount.ToString());
		content.minigameIcon.SetSprite(minigameProperties.messageBoxProps.minigameIcon);
		// The button state is set only when the tutorial stage is below 0. Otherwise it keeps
		// whatever state it last had.
		if (TutorialManager.Instance.GetCurrentTutorialStage() < 0)
		{
			if (StorageManager.Instance.GetStorageProductAmount(minigameProperties.minigameCost.product).amount < minigameProperties.minigameCost.amount)
			{
				content.acceptButton.SetInteractive(false, true);
			}
			else
			{
				content.acceptButton.SetInteractive(true, true);
			}
		}
		m_btnDelegateCancel = btnDelegateCancel;
		m_btnDelegateYes = btnDelegateYes;
		// The title above was read from the selected building, so it must be set before this
		// unselect.
		BuildingManager.Instance.UnselectCurrentBuilding();
		UpdateTokenIcon();
		content.rewardsList.Clear();
		List<ProductAmount> list = new List<ProductAmount>();
		// Only the last reward tier is shown, and an empty rewards list throws here. Entries are
		// copied first, so AddLevelRewardMultiplier gets new objects rather than those held in
		// props.rewards.
		List<ProductAmount> reward = props.rewards[props.rewards.Count - 1].reward;
		foreach (ProductAmount item in reward)
		{
			list.Add(new ProductAmount(item.product, item.amount));
		}
		props.AddLevelRewardMultiplier(ref list);
		foreach (ProductAmount item2 in list)
		{
			content.rewardsList.AddItem(new RewardListItemData(item2, RewardStatusEnum.accepted), true);
		}
		contentHolder.RefreshLayout();
	}

	private void UpdateTokenIcon()
	{
		foreach (Gfx2DMesh_Sprite tokenIcon in content.tokenIcons)
		{
			tokenIcon.SetSprite(props.minigameCost.product.uiSprite);
		}
		// While any tutorial is active, the cost reads "FREE" instead of the amount.
		if (TutorialManager.HasActiveTutorial())
		{
			content.costText.SetText("FREE");
		}
		else
		{
			content.costText.SetText(props.minigameCost.amount.ToString());
		}
		content.costText.Rect2D.RefreshLayout();
	}
}
