namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// One bundle of the download queue: its group, the folder to fetch it from (the group's address
	/// in the list; empty means the server's group folder) and its entry in the record, which becomes
	/// DOWNLOADED once the file is saved and checked.
	/// </summary>
	public class AssetBundleToDownload
	{
		public AssetBundlesGroupsTypes type;
		public string address;
		public AssetBundlesListElementAsset elementAsset;

		public AssetBundleToDownload(AssetBundlesGroupsTypes eType, string sAddress, AssetBundlesListElementAsset pElementAsset)
		{
			type = eType;
			address = sAddress;
			elementAsset = pElementAsset;
		}
	}
}
