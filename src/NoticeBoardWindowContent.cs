/*
 * Notice-board window that hosts the details and discarded panels. Opening it refreshes the side
 * quests from QuestManager, shows the details for the current quest, sets the navigation arrows
 * and hides the main HUD; Back closes it and restores the HUD. The next and back visitor actions
 * fire exit animation events, hide the arrows and shift the selected procedural quest by +1 or -1.
 * OnProductSelectFocus jumps from a selected requirement to the first advanced production building
 * that makes that product.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class NoticeBoardWindowContent : BuildingHud
{
	public UnityEvent exitLeft;

	public UnityEvent exitRight;

	public NoticeBoardDetailsPanel detailsPanel;

    public NoticeBoardDiscardedPanel discardedPanel;

	public Gfx2DRect backArrow;

	public Gfx2DRect forwardArrow;


	public void RefreshContent()
	{
        //hide the discarded panel and refresh the list
        QuestManager.Instance.RefreshSideQuests();
        

        // The details panel is always shown here and the discarded panel hidden.
        detailsPanel.gameObject.SetActive(true);
        discardedPanel.gameObject.SetActive(false);

        detailsPanel.SetData(QuestManager.Instance.GetCurrentSideQuest());

	    Rect2D.RefreshLayout();
	}

	public override void OnOpen()
	{
		base.OnOpen();
		RefreshContent();

		UpdateNavigationArrows();

		MainGameObject.Instance.hudObject.Hide();
		MainGameObject.Instance.hudObject.HideCurrenciesUI();
	}

	public void UpdateNavigationArrows()
	{
		// With zero or one guest there is nothing to switch to, so both arrows are hidden.
		if (QuestManager.Instance.specialGuestList.Count <= 1)
		{
			backArrow.gameObject.SetActive(false);
			forwardArrow.gameObject.SetActive(false);
		}
		else
		{
			backArrow.gameObject.SetActive(true);
			forwardArrow.gameObject.SetActive(true);
		}
	}

	
	public void NextVisitorQuest()
	{
		if (exitLeft != null)
		{
			exitLeft.Invoke();
		}
		
		// In this class, only UpdateNavigationArrows turns the arrows back on, and OnOpen is where
		// it is called.
		backArrow.gameObject.SetActive(false);
		forwardArrow.gameObject.SetActive(false);
		
		// Steps forward by +1; BackVisitorQuest steps by -1.
		QuestManager.Instance.SetNewProceduralQuestSelected(1);
	}
	
	public void BackVisitorQuest()
	{
		if (exitRight != null)
		{
			exitRight.Invoke();
		}
		
		backArrow.gameObject.SetActive(false);
		forwardArrow.gameObject.SetActive(false);

		QuestManager.Instance.SetNewProceduralQuestSelected(-1);
	}

	public override void Back()
	{
		// Closes first, then restores the HUD and currencies and clears BuildingManager's
		// currentHud.
		Close();
		
		MainGameObject.Instance.hudObject.Restore();
		MainGameObject.Instance.hudObject.ShowCurrenciesUI();
	    BuildingManager.Instance.currentHud = null;
	}

	
	public void OnProductSelectFocus()
	{
		// Needs a selected requirement row; a SelectedIndex of -1 means none is selected.
		if (BuildingManager.Instance && detailsPanel.requirementsList.SelectedIndex >= 0)
		{
            QuestManager.SideQuestData currentSideQuest = QuestManager.Instance.GetCurrentSideQuest();

            foreach (BuildingInstance building in BuildingManager.Instance.buildingList)
			{
				BuildingComponent_ProdAdvanced prod_AdvComp = building.GetComponent<BuildingComponent_ProdAdvanced>();

				if (prod_AdvComp == null)
				{
					continue;
				}

				BuildingComponentAsset_ProdAdvanced prod_AdvAsset = (BuildingComponentAsset_ProdAdvanced) prod_AdvComp.asset;

				foreach (ProductWithDuration prodDur in prod_AdvAsset.productList)
				{
                    // SelectedIndex indexes the current quest's requiredProducts, so the row order
                    // must match that list's order; SetRequirements adds the rows in that order.
                    if (prodDur.productAsset == currentSideQuest.requiredProducts[detailsPanel.requirementsList.SelectedIndex].product)
					{
						Close();
						BuildingManager.Instance.currentHud = null;
						// The first matching building wins: the window closes, that building is
						// tapped, input is released from the requirements list, and the search
						// stops.
						BuildingManager.Instance.TapOnBuilding(building);

						Gfx2DInputManager.ReleaseInput(detailsPanel.requirementsList, detailsPanel.requirementsList);
						return;
					}
				}
			}
		}

	}

	/// <summary>
	/// Called when the open animation reaches the last frame
	/// </summary>
	public void OnOpenComplete()
	{
		if(TutorialManager.Instance != null)
		{
			TutorialManager.Instance.OnEventFromLogic(TutorialAsset.InputType.selectGuest);
		}
	}

	/// <summary>
	/// Called when the close animation reaches the last frame
	/// </summary>
	public void OnCloseComplete()
	{
		// Rebind resets the Animator before deactivating, so the next open starts from its default
		// state.
		GetComponent<Animator>().Rebind();
		gameObject.SetActive(false);
	}

    public void OutOfScreenRefresh()
    {
        // Updates the details only; unlike RefreshContent, it neither refreshes the side quests
        // nor switches panels.
        detailsPanel.SetData(QuestManager.Instance.GetCurrentSideQuest());
        Rect2D.RefreshLayout();
    }

}
