namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// The game's bundle manager. AssetBundlesManagerAbstract does the work; this one holds the
	/// instance and reports what happens in the log.
	/// </summary>
	public class AssetBundlesManager : AssetBundlesManagerAbstract
	{
		/// <summary>
		/// Set by the first manager's Awake; a second manager removes itself.
		/// </summary>
		public static AssetBundlesManager Instance { get; set; }

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;
		}

		public override void OnManagerNotReadyToUse(string fromWhere)
		{
			DebugError("AssetBundlesManager:" + fromWhere + ": not ready to use, state=" + GetState());
		}

		public override void OnDownloadProgress(DownloadType downloadType, ulong nBytes)
		{
			DebugLog("AssetBundlesManager:OnDownloadProgress(" + downloadType + ") +" + nBytes + " bytes, remaining=" + GetBundlesDownloadRemaining());
		}

		public override void OnDownloadFinished(DownloadType downloadType)
		{
			DebugLog("AssetBundlesManager:OnDownloadFinished(" + downloadType + ")");
		}

		public override void OnCommunicationError(DownloadType downloadType, int responseCode, string errorMessage)
		{
			DebugError("AssetBundlesManager:OnCommunicationError(" + downloadType + ") responseCode=" + responseCode + ", errorMessage=" + errorMessage);
		}

		public override void OnNotEnoughDiskSpace(ulong neededToFree)
		{
			DebugError("AssetBundlesManager:OnNotEnoughDiskSpace: " + neededToFree + " bytes to free");
		}

		/// <summary>
		/// The downloads wait until the player agrees; ignoreWaitingForUserConfirmationToUseMobileData
		/// and Retry go on.
		/// </summary>
		public override void OnWaitingForUserConfirmationToUseMobileData(ulong totalSizeToDownload)
		{
			DebugLog("AssetBundlesManager:OnWaitingForUserConfirmationToUseMobileData: " + totalSizeToDownload + " bytes");
		}

		public override void OnWrongHashForDownloadedBundle(AssetBundleToDownload bundle)
		{
			DebugError("AssetBundlesManager:OnWrongHashForDownloadedBundle: " + bundle.elementAsset.name);
		}

		public override void OnWrongVersionOrBuildTargetForDownloadedBundle(AssetBundleToDownload bundle)
		{
			DebugError("AssetBundlesManager:OnWrongVersionOrBuildTargetForDownloadedBundle: " + bundle.elementAsset.name);
		}
	}
}
