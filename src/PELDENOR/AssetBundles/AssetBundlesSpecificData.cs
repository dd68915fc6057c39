using System.Collections.Generic;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// This game's bundle data, an asset set on the manager: where the bundle server and the
	/// embedded bundles are, which groups load as a whole, and whether the record is encrypted.
	/// </summary>
	[CreateAssetMenu(fileName = "AssetBundlesSpecificData", menuName = "PELDENOR/AssetBundlesSpecificData", order = 0)]
	public class AssetBundlesSpecificData : ScriptableObject
	{
		[Tooltip("Base URL of the bundle server (http://... or file://...)")]
		public string serverAddress = string.Empty;
		[Tooltip("Folder of the bundles shipped with the app; empty = StreamingAssets/AssetBundles beside the program")]
		public string embeddedLocation = string.Empty;
		[Tooltip("Groups whose bundles depend on each other: they are loaded, and replaced, together")]
		public List<AssetBundlesGroupsTypes> groupsWithDependencies = new List<AssetBundlesGroupsTypes>();
		[Tooltip("Encrypt the saved record; not available here, keep it off")]
		public bool enableEncryption = false;

		public bool IsGroupWithDependencies(AssetBundlesGroupsTypes groupType)
		{
			return groupsWithDependencies.Contains(groupType);
		}
	}
}
