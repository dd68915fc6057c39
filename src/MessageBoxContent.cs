using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The content of one message box preset. Init fills whichever of the parts this preset has; the
/// buttons reach the box through messageBox, which MessageBox sets on the instance.
/// </summary>
public class MessageBoxContent : Gfx2DComponent
{
	public Gfx2DMesh_Text titleText;

	public Gfx2DMesh_Text messageText;

	public Gfx2DMesh_Sprite icon;

	public Gfx2DMesh_Text buttonText;

	public Gfx2DMesh_Sprite buttonProductIcon;

	public Gfx2DMesh_Text buttonProductAmount;

	public Gfx2DListCtrlLite productList;

	public Gfx2DMesh_Text remainingTimeText;

	/// <summary>
	/// Disabled while the box's input delay runs.
	/// </summary>
	public List<Gfx2DButton> buttonList;

	[System.NonSerialized]
	public MessageBox messageBox;

	MessageBox.MessageBoxData m_data;

	public void Init(MessageBox.MessageBoxData data)
	{
		m_data = data;
		if (titleText != null)
		{
			titleText.SetText(data.title);
		}
		if (messageText != null)
		{
			messageText.SetText(data.message);
		}
		if (icon != null && data.icon != null)
		{
			icon.SetSprite(data.icon);
			icon.SetColor(data.iconColor);
		}
		if (buttonText != null)
		{
			buttonText.SetText(data.buttonText);
		}
		if (data.buttonProduct != null)
		{
			SetButtonProduct(data.buttonProduct);
		}
		if (productList != null)
		{
			productList.Clear();
			if (data.productList != null)
			{
				foreach (ProductAmount product in data.productList)
				{
					productList.AddItem(new ProductAmountListItemData(product), false);
				}
			}
			productList.Rect2D.RefreshLayout(false);
		}
		Update();
		Rect2D.RefreshLayout();
	}

	void SetButtonProduct(ProductAmount product)
	{
		if (buttonProductIcon != null)
		{
			buttonProductIcon.SetSprite(product.product.uiSprite);
		}
		if (buttonProductAmount != null)
		{
			buttonProductAmount.SetText(product.amount.ToString());
		}
	}

	/// <summary>
	/// A speed-up box shows the time left and its cost as they change.
	/// </summary>
	void Update()
	{
		if (m_data == null)
		{
			return;
		}
		if (m_data.remainingTimeFunction != null && remainingTimeText != null)
		{
			remainingTimeText.SetText(Util.DurationToString(m_data.remainingTimeFunction()));
		}
		if (m_data.speedUpCostFunction != null)
		{
			SetButtonProduct(m_data.speedUpCostFunction());
		}
		if (m_data.advanceProduction != null)
		{
			SetButtonProduct(m_data.advanceProduction.GetSpeedUpCost(m_data.productIndex));
		}
	}

	public void OnOk()
	{
		messageBox.OnOk();
	}

	public void OnYes()
	{
		messageBox.OnYes();
	}

	public void OnNo()
	{
		messageBox.OnNo();
	}

	public void OnCancel()
	{
		messageBox.OnCancel();
	}
}
