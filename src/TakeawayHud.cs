/*
 * Shows side quests as takeaway orders in a paged horizontal list. OnOpen sizes each item so that
 * elementsPerPage items plus spacing fill the list mask, then builds the list. It also shows the
 * 3D HUD and hides the currencies UI, which Close restores. Each order is tied to a list slot
 * through takeawayIdx. GenerateOrders renumbers these to list positions, and GetNewOrder refills a
 * single slot.
 */
using UnityEngine;

public class TakeawayHud : BuildingHud 
{
	#region Variables

	public float orderRegenerateDelay = 1f;
	public float speedUpCostMultiplier = 1f;

	public Gfx2DListCtrl orders;

	public float elementSpacing = 30;
	public int elementsPerPage = 4;

	public Gfx2DLayoutGroupHorizontal listlayout;
	public Gfx2DListCtrl_ScrollHelper listArrows;
	#endregion

	#region Public methods

	public void RefreshHud()
	{
		Rect2D.RefreshLayout();
	}

	public override void OnOpen()
	{
		base.OnOpen();
		Rect2D.RefreshLayout();

		// Item width is the mask width minus elementsPerPage+1 gaps, split evenly. For example,
		// 500 minus 30×5 leaves 350, and 350 divided by 4 gives 87.5.
		float sizeOffset = (orders.maskRect.size.x - (elementSpacing * (elementsPerPage + 1)))/ elementsPerPage;

		listlayout.paddingLeft = elementSpacing;
		listlayout.paddingRight = elementSpacing;
		listlayout.paddingSpacing = elementSpacing;

		// The scroll helper steps a whole page at a time, offset by one gap.
		listArrows.startOffset = elementSpacing;
		listArrows.scrollItems = elementsPerPage;

		orders.templateItem.Rect2D.minSize = new Vector2(sizeOffset, 0);
		GenerateOrders();

		Hud3DManager.instance.Show();

		MainGameObject.Instance.hudObject.HideCurrenciesUI();

		Gfx2DListCtrl_ScrollHelper helper = orders.GetComponent<Gfx2DListCtrl_ScrollHelper>();

		if(helper)
		{
			helper.ResetLastButton();
			helper.OnUpdateLayout();
		}
	}

	public override void Back() 
	{
		base.Back();
		if(Hud3DManager.instance)
		{
			Hud3DManager.instance.Close();
		}
	}

	public override void Close() 
	{
		base.Close();
		MainGameObject.Instance.hudObject.ShowCurrenciesUI();

		if(Hud3DManager.instance)
		{
			Hud3DManager.instance.Close();
		}
	}

	/// <summary>
	/// Refreshes the needed products on every order item except the one at ignoreID.
	/// </summary>
	public void UpdateProductLists(int ignoreID)
	{
		for(int i = 0; i < orders.itemList.Count; i++)
		{
			if(i != ignoreID)
			{
				((TakeAwayOrderListItem)orders.itemList[i]).RefreshNeededProducts();
			}
		}
	}

	public void GetNewOrder(int index)
	{
		QuestManager.Instance.RefreshSideQuests();

		// Takes the first non-discarded side quest that is either unassigned (negative index) or
		// already bound to this slot, then binds it to the slot.
		TakeAwayOrderListItem.TakeAwayOrderItemData item = new TakeAwayOrderListItem.TakeAwayOrderItemData(QuestManager.Instance.SideQuests.Find(x => (x.takeawayIdx < 0 || x.takeawayIdx == index) && !x.bDiscarded));
		item.orderData.takeawayIdx = index;

		TakeAwayOrderListItem takeAwayItem = ((TakeAwayOrderListItem)orders.itemList[index]);

		item.onOpen = false;

		item.orderData.takeawayIdx = index;

		// Naming matches GenerateOrders, where each item object is named after its slot index.
		takeAwayItem.name = index.ToString();

		takeAwayItem.SetItem(item);
		QuestManager.Instance.UpdateSideQuestsParams();		
	}

	private void GenerateOrders()
	{
		orders.Clear();
		// Assigned quests are sorted ascending and unassigned ones (-1) go last. For example, x =
		// -1 and y = 2 returns 3, placing x after y.
		QuestManager.Instance.SideQuests.Sort((QuestManager.SideQuestData x, QuestManager.SideQuestData y) =>
			{
				if (x.takeawayIdx == -1)
					return y.takeawayIdx - x.takeawayIdx;
				else if (y.takeawayIdx == -1)
					return y.takeawayIdx - x.takeawayIdx;
				return x.takeawayIdx - y.takeawayIdx;
			}
		);
		for (int i = 0; i < QuestManager.Instance.SideQuests.Count; i ++)
		{
			TakeAwayOrderListItem.TakeAwayOrderItemData item = new TakeAwayOrderListItem.TakeAwayOrderItemData(QuestManager.Instance.SideQuests[i]);
			item.onOpen = true;


			// Renumbers each quest to its list position, so indices become 0..n-1 in sorted order.
			if (item.orderData.takeawayIdx != orders.itemList.Count)
			{
				item.orderData.takeawayIdx = orders.itemList.Count;
			}

			orders.AddItem(item, false);


			orders.itemList[orders.itemList.Count - 1].transform.name = item.orderData.takeawayIdx.ToString();
		}

		orders.Rect2D.RefreshLayout();
		orders.SetScrollPos(0f);
		QuestManager.Instance.UpdateSideQuestsParams();
	}

	#endregion
}
