using System;
using System.Collections.Generic;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
	[Serializable]
	public class AssetBundlesList
	{
		public List<AssetBundlesListElement> resources;
		public int version = -1;

		public AssetBundlesList(int nVersion)
		{
			version = nVersion;
			resources = new List<AssetBundlesListElement>();
			resources.Clear();
		}
		
		public AssetBundlesListElement FindListElement(AssetBundlesGroupsTypes listElementType)
		{
			AssetBundlesListElement element = null;
			if (resources != null)
				element = resources.Find(x => x.type == listElementType);
			return element;
		}
		
		public void AddAssetBundlesListElementAsset(AssetBundlesListElementAsset pAssetBundlesListElementAsset, AssetBundlesGroupsTypes type)
		{		
			AssetBundlesListElement element = FindListElement(type);
			if (element == null)
			{
				element = new AssetBundlesListElement(type);
				resources.Add(element);
			}
				
			// Assets are matched by name within the category, so a repeated name updates the
			// existing entry instead of adding one.
			AssetBundlesListElementAsset asset = element.FindListElementAsset(pAssetBundlesListElementAsset.name);
			if (asset == null)
			{
				asset = new AssetBundlesListElementAsset(pAssetBundlesListElementAsset);
				element.assets.Add(asset);
			}
			else
				asset.CopyFrom(pAssetBundlesListElementAsset);
		}

		public void SortByDependencies()
		{
			for (int i = 0; i < this.resources.Count; ++i)
			{
				// Name order gives the dependency pass a fixed starting order.
				this.resources[i].assets.Sort((x, y) => String.Compare(x.name, y.name));
				this.resources[i].assets.Sort((x, y) => 
				{
					// An asset that lists the other one in its dep sorts after it; pairs with no
					// direct dependency compare equal.
					return x.dep.FindIndex(z => z == y.name) >= 0 ? 1 : y.dep.FindIndex(z => z == x.name) >= 0 ? -1 : 0;
				});
			}
		}

		public void UpdateAssetsHash(AssetBundlesUtils assetBundlesUtils)
		{
			for (int i = 0; i < this.resources.Count; i++)
			{
				this.resources[i].UpdateAssetsHash(assetBundlesUtils);
			}
		}
	}
}
