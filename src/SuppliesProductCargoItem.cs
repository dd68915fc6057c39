using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class will handle the appearance of cargo item.
/// there are three state possibilities - Empty, Loaded, Loaded and Ready
/// </summary>
public class SuppliesProductCargoItem : Gfx2DComponent
{
	public enum ItemState
	{
		State_Empty,
		State_FullInOrder,
		State_FullOrderComplete,
	}
	public List<Gfx2DMesh_Sprite> icons;

	public GameObject emptyLayer;
	public GameObject fullInOrderLayer;
	public GameObject fullOrderCompleteLayer;

	/// <summary>
	/// Exactly one of the three state layers is shown. Icons are changed only when active in the
	/// hierarchy and only when a product is given.
	/// </summary>
	public void SetItem(ItemState state, ProductAsset prod = null)
	{
		emptyLayer.SetActive(state == ItemState.State_Empty);
		fullInOrderLayer.SetActive(state == ItemState.State_FullInOrder);
		fullOrderCompleteLayer.SetActive(state == ItemState.State_FullOrderComplete);
		if (prod != null)
		{
			foreach (var elem in icons)
			{
				if (elem.gameObject.activeInHierarchy)
				{
					elem.SetSprite(prod.uiSprite);
				}
			}
		}
	}
}
