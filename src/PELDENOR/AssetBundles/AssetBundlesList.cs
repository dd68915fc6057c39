/*
 * Holds a versioned, serializable list of asset groups keyed by type, each holding named assets.
 * Adding an asset creates its group or entry if absent and otherwise copies onto the existing
 * entry. Sorting orders each group by name, then moves assets after the ones they depend on, and
 * hashing is passed on to each group.
 */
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
				
			// Assets are matched by name, so re-adding a name overwrites that entry instead of
			// adding a duplicate.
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
				this.resources[i].assets.Sort((x, y) => String.Compare(x.name, y.name));
				// An asset is placed after every asset of the category listed in its dep; otherwise
				// the name order is kept.
				List<AssetBundlesListElementAsset> ordered = OrderByDependencies(this.resources[i].assets);
				this.resources[i].assets.Clear();
				this.resources[i].assets.AddRange(ordered);
			}
		}

		private static List<AssetBundlesListElementAsset> OrderByDependencies(List<AssetBundlesListElementAsset> assets)
		{
			List<AssetBundlesListElementAsset> pending = new List<AssetBundlesListElementAsset>(assets);
			List<AssetBundlesListElementAsset> ordered = new List<AssetBundlesListElementAsset>();
			while (pending.Count > 0)
			{
				// Takes the first pending asset whose dep names no other pending asset; names
				// outside this group never hold it back. For [A dep B, B], B goes first, then A.
				int next = pending.FindIndex(a => !a.dep.Exists(d => pending.Exists(p => p != a && p.name == d)));
				if (next < 0)
					next = 0;
				ordered.Add(pending[next]);
				pending.RemoveAt(next);
			}
			return ordered;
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
