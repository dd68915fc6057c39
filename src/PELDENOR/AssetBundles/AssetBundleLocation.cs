namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// Where a bundle of the record is. DOWNLOADED_OLD: downloaded, no longer in the server's list,
	/// but kept because its group does not need replacing as a whole. NONE: nowhere (dropped).
	/// </summary>
	public enum AssetBundleLocation
	{
		UNASSIGNED = -1,
		NONE = 0,
		EMBEDDED,
		TO_DOWNLOAD,
		DOWNLOADED,
		DOWNLOADED_OLD,
	}
}
