/*
 * Keeps a per-building store of products. Each reward list broadcast as BUILDING_REWARD_READY
 * (subscribed once the component has loaded) is merged into storedProducts, capped by the asset's
 * per-product limits, and then the building is saved. SaveToString flattens the store into id and
 * amount pairs as JSON, and LoadFromString rebuilds it by looking each id up in the builder asset.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingComponent_CustomStorage : BuildingComponent
{
	List<ProductAmount> storedProducts = new List<ProductAmount>();

	private BuildingComponentAsset_CustomStorage customStorageAsset
	{
		get { return asset as BuildingComponentAsset_CustomStorage; }
	}

	public override void AfterLoad()
	{
		base.AfterLoad();
		EventManager.AddEventListener(EventManager.EventTypes.BUILDING_REWARD_READY, OnRewardReady);
	}

	private void OnRewardReady(object arg0)
	{
		if (arg0 == null)
			return;

		List<ProductAmount> productsToStore = arg0 as List<ProductAmount>;

		foreach (var productToStore in productsToStore)
		{
			// how much can we store of that product
			var limit = customStorageAsset.specificStorageLimits.Find(delegate(ProductAmount x) { return x.product.id == productToStore.product.id; });
			var storedProduct = storedProducts.Find(delegate(ProductAmount x) { return x.product.id == productToStore.product.id; });
			// we already have some of that product
			if (storedProduct != null)
			{
				// With a limit of 10, 7 stored and 5 arriving, newAmount is 12, so the stored
				// amount is set to 10.
				var newAmount = productToStore.amount + storedProduct.amount;
				// we have too much; a product with no limit is kept whole, as on its first arrival
				if (limit != null && newAmount > limit.amount)
				{
					storedProduct.amount = limit.amount;
				}
				else
				{
					storedProduct.amount += productToStore.amount;
				}
			}
			else
			{
				// The copy, not the incoming entry, is capped and kept.
				var newProduct = productToStore.Clone();
				if (limit != null && newProduct.amount > limit.amount)
				{
					newProduct.amount = limit.amount;
				}
				storedProducts.Add(newProduct);
			}
		}
		SaveBuilding();
	}

	public override string GetComponentName()
	{
		return "customStorage";
	}

	public override void LoadFromString(string strVal)
	{
		if (!string.IsNullOrEmpty(strVal))
		{
			strVal = Util.DecodeJson(strVal);
			var helper = new Helper();
			JsonUtility.FromJsonOverwrite(strVal, helper);
			// Only a non-empty string replaces the store; empty or null input keeps what is
			// already held.
			storedProducts.Clear();
			foreach (var prodData in helper.productDatas)
			{
				storedProducts.Add(new ProductAmount(MainGameObject.Instance.mainDlcAsset.builderAsset.GetProductById(prodData.productId), prodData.amount));
			}
		}
	}

	/// <summary>
	/// Returns the live list, so changes made by callers alter the store.
	/// </summary>
	public List<ProductAmount> GetStoredProducts()
	{
		return storedProducts;
	}

	public override string SaveToString()
	{
		var helper = new Helper();
		foreach (var storedProduct in storedProducts)
		{
			var prodData = new ProdData();
			prodData.productId = storedProduct.product.id;
			prodData.amount = storedProduct.amount;
			helper.productDatas.Add(prodData);
		}
		return JsonUtility.ToJson(helper);
	}

	/// <summary>
	/// JsonUtility serializes only public fields of Serializable types, so products are saved as
	/// these flat id and amount records.
	/// </summary>
	[System.Serializable]
	public class Helper
	{
		public List<ProdData> productDatas = new List<ProdData>();
	}

	[System.Serializable]
	public class ProdData
	{
		public string productId;
		public int amount;
	}
}
