using System;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// The device's record of its bundles, saved as JSON: every group with its bundles and where
	/// each one is (embedded, to download, downloaded), for one bundles version, and the app version
	/// that last wrote it.
	/// </summary>
	[Serializable]
	public class AssetBundlesRMS : AssetBundlesList
	{
		public string lastAppVersion;

		public AssetBundlesRMS(int nVersion)
			: base(nVersion)
		{
			lastAppVersion = Application.version;
		}

		public void UnloadAllLoadedAssetBundles()
		{
			if (resources != null)
			{
				for (int i = 0; i < resources.Count; ++i)
					UnloadAllLoadedAssetBundles(resources[i]);
			}
		}

		public void UnloadAllLoadedAssetBundles(AssetBundlesListElement element)
		{
			if (element.assets != null)
			{
				for (int i = 0; i < element.assets.Count; ++i)
					element.assets[i].UnloadAssetBundle();
			}
		}
	}
}
