using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Bonus draw on collecting a full production: with dropChance one item comes out, picked by
/// weight, with an amount from its range.
/// </summary>
[CreateAssetMenu(fileName = "CollectGashaAsset", menuName = "Builder/Buildings/CollectGashaAsset", order = 4)]
public class CollectGashaAsset : ScriptableObject
{
	[Range(0, 1)]
	public float dropChance = 0.1f;
	public List<ProductRange> items = new List<ProductRange>();

	/// <summary>
	/// Null when nothing drops. Example: weights 3 and 1 give the first item three draws in four.
	/// </summary>
	public ProductAmount GetNewItem()
	{
		if (items.Count == 0 || Random.value >= dropChance)
		{
			return null;
		}

		float total = 0;
		foreach (ProductRange item in items)
		{
			total += item.weight;
		}

		float randomPoint = Random.Range(0.0f, total);
		foreach (ProductRange item in items)
		{
			if (randomPoint < item.weight)
			{
				return new ProductAmount(item.product, item.GetAmount());
			}
			randomPoint -= item.weight;
		}
		return null;
	}
}
