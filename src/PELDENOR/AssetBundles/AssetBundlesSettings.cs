using System;
using System.IO;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// Where bundles and lists are. The server and the embedded folder (the bundles shipped with the
	/// app) share one layout: {root}/{target}/{listFileName} and {root}/{target}/{group}/{bundle},
	/// the group as its number. The device keeps its record in persistentDataPath/AssetBundles and
	/// the downloaded bundles in persistentDataPath/AssetBundles/v{version}/{group}/. Both roots come
	/// from the manager's AssetBundlesSpecificData.
	/// </summary>
	public class AssetBundlesSettings : AssetBundlesSettingsAbstract
	{
		/// <summary>
		/// Raised when downloaded bundles of older versions can no longer be used; the device then
		/// deletes them and starts a new record.
		/// </summary>
		const int CURRENT_VERSION = 1;
		/// <summary>
		/// Free space that downloads always leave on the disk.
		/// </summary>
		const ulong MIN_DISK_SPACE_BUFFER = 20 * 1024 * 1024;

		public string listFileName = "AssetBundlesList.json";
		public string rmsFileName = "AssetBundlesRMS.json";

		string serverAddress = string.Empty;
		string embeddedLocation = string.Empty;

		/// <summary>
		/// Made by the manager once AssetBundlesManager.Instance is set. With no embedded folder
		/// given, it is StreamingAssets/AssetBundles beside the program, as in a Unity build.
		/// </summary>
		public AssetBundlesSettings()
		{
			AssetBundlesSpecificData specificData = (AssetBundlesManager.Instance != null) ? AssetBundlesManager.Instance.abSpecificData : null;
			if (specificData != null)
			{
				serverAddress = specificData.serverAddress ?? string.Empty;
				embeddedLocation = specificData.embeddedLocation;
			}
			if (string.IsNullOrEmpty(embeddedLocation))
				embeddedLocation = Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "AssetBundles");
		}

		public int currentVersion() { return CURRENT_VERSION; }

		public ulong minDiskSpaceBuffer() { return MIN_DISK_SPACE_BUFFER; }

		public string rmsLocation()
		{
			return Path.Combine(Application.persistentDataPath, "AssetBundles");
		}

		public string rmsVersionLocation(int version)
		{
			return Path.Combine(rmsLocation(), "v" + version);
		}

		public string rmsGroupVersionLocation(int version, AssetBundlesGroupsTypes groupType)
		{
			return Path.Combine(rmsVersionLocation(version), GroupFolder(groupType));
		}

		public string platformEmbeddedLocation(AssetBundlesTarget target)
		{
			return Path.Combine(embeddedLocation, target.ToString());
		}

		public string groupPlatformEmbeddedLocation(AssetBundlesTarget target, AssetBundlesGroupsTypes groupType)
		{
			return Path.Combine(platformEmbeddedLocation(target), GroupFolder(groupType));
		}

		/// <summary>
		/// A URL (http:// or file://); the manager appends the file name.
		/// </summary>
		public string serverAssetBundlesListLocation(AssetBundlesTarget target)
		{
			return serverAddress.TrimEnd('/') + "/" + target.ToString();
		}

		public string groupPlatformServerLocation(AssetBundlesTarget target, AssetBundlesGroupsTypes groupType)
		{
			return serverAssetBundlesListLocation(target) + "/" + GroupFolder(groupType);
		}

		static string GroupFolder(AssetBundlesGroupsTypes groupType)
		{
			return ((int)groupType).ToString();
		}
	}
}
