namespace PELDENOR.AssetBundles {
	using System;
	using System.IO;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Networking;
	using UnityEngine.SceneManagement;

    public abstract class AssetBundlesManagerAbstract : MonoBehaviour {
		public delegate void DownloadProgressCallback(string fileName, float fProgress, ulong nBytes);
		public delegate void DownloadDoneCallback(string fileName, string sDownloaded, ulong nBytes);
		public delegate void DownloadErrorCallback(string fileName, int responseCode, string errorMessage);

		public enum DownloadType { LIST, ASSET_BUNDLE, };
		/// <summary>
		/// NONE goes to TRY_TO_STOP via DisableDownloads, then to STOPPED in Update once idle.
		/// EnableDownloads returns either of these to NONE.
		/// </summary>
		public enum StopDownloadsState { NONE = 0, TRY_TO_STOP, STOPPED };

        // ### Debug/Test ###############################################
        [Tooltip("Enable/disable debug")]
        public bool enableDebug = true;
        [Tooltip("enable = load assets from AssetDatabase, disable = load assets from generated assetBundles")]
        public bool simulateAssetBundleInEditor = true;
        [Tooltip("Set to wait or not for user confirmation to use MobileData")]
        public bool waitingForUserConfirmationToUseMobileData = true;
        [Tooltip("Check after download if the bundle's version and buildTarget are compatible with the current one")]
        public bool checkAssetBundleVersionAndBuildTargetOnDownload = true;
        [Tooltip("Set to unload or not the loaded objects if the parent assetBundle is unload")]
        public bool onUnloadUnloadAllLoadedObjects = true;

		const AssetBundlesTarget currentTarget = AssetBundlesTarget.Android;

		/// <summary>
		/// The numeric values are ordered on purpose. IsReadyToUse and the Is*DownloadState checks
		/// compare with &gt;= and &lt;=.
		/// </summary>
		public enum ABState {
			NONE					= 0,
			AWAKE_STARTED			= 11,
			AWAKE_ERROR				= 12,
			AWAKE_COMPLETE			= 13,
			READY_TO_USE			= 100,
			IDLE					= 200,
			LIST_DOWNLOAD_START		= 300,
			LIST_DOWNLOAD_READY		= 305,
			LIST_DOWNLOAD_IN_PROGRESS	= 310,
			LIST_DOWNLOAD_ERROR			= 321,
			LIST_DOWNLOAD_NO_INTERNET_ERROR	= 322,
			LIST_DOWNLOAD_DONE				= 399,
			BUNDLES_DOWNLOAD_START			= 400,
			BUNDLES_DOWNLOAD_IN_PROGRESS	= 410,
			BUNDLES_DOWNLOAD_ERROR			= 421,
			BUNDLES_DOWNLOAD_DISK_SPACE_ERROR			= 422,
			BUNDLES_DOWNLOAD_MOBILE_DATA_WARNING	= 423,
			BUNDLES_DOWNLOAD_FILE_HASH_ERROR	= 424,
			BUNDLES_DOWNLOAD_FILE_BUILD_OR_VERSION_ERROR	= 425,
			BUNDLES_DOWNLOAD_NO_INTERNET_ERROR	= 426,
			BUNDLES_DOWNLOAD_DONE				= 499,
		};

		private ABState state = ABState.NONE;

		private StopDownloadsState stopDownloads = StopDownloadsState.NONE;

		private AssetBundlesSettings abSettings = null;
		private AssetBundlesUtils abUtils = null;
		private AssetBundlesRMS abRMS = null;
		private bool abEmbeddedListLoaded = false;
		private AssetBundlesList abEmbeddedList = null;

        // ### AssetBundles Specific Data ###############################################
        [Tooltip("Asset Bundles Specific Data")]
        public AssetBundlesSpecificData abSpecificData = null;

        [HideInInspector]
        public bool ignoreWaitingForUserConfirmationToUseMobileData = false;

        // ### Download Data ###############################################
        #region Download Data
        private struct DownloadFileData
        {
			public string name;
			public string fileUrl;
			public string localFilePath;
			public DownloadProgressCallback progressCallback;
			public DownloadDoneCallback doneCallback;
			public DownloadErrorCallback errorCallback;
			public void Set(string sName, string sFileUri, string sLocalFilePath, DownloadProgressCallback dProgressCallback, DownloadDoneCallback dDoneCallback, DownloadErrorCallback dErrorCallback )
			{
				name = sName;
				fileUrl = sFileUri;
				localFilePath = sLocalFilePath;
				progressCallback = dProgressCallback;
				doneCallback = dDoneCallback;
				errorCallback = dErrorCallback;
			}
		};
		/// <summary>
		/// Holds the last request so Retry can restart it. An empty name means no file is pending.
		/// </summary>
		private DownloadFileData currentDownloadFileData;
		private ulong currentDownloadedSize = 0;
		/// <summary>
		/// Only name and size are cleared. The other fields are ignored while name is empty.
		/// </summary>
		private void ResetCurrentDownloadFileData()
        {
			currentDownloadFileData.name = string.Empty;
			currentDownloadedSize = 0;
        }
		private bool IsCurrentDownloadFileDataSet()
        {
			return (!string.IsNullOrEmpty(currentDownloadFileData.name));
        }

		private struct DownloadProgress
        {
			public ulong totalStart;
			public ulong totalRemaining;
			public ulong currentFileDownloaded;
			public void Init( ulong nTotalStart )
            {
				totalStart = nTotalStart;
				totalRemaining = totalStart;
				currentFileDownloaded = 0;
			}
        };

		private List<AssetBundlesGroupsTypes> assetBundlesGroupTypesListToUpdate;
		private List<AssetBundleToDownload> bundlesToDownloadList;
		private DownloadProgress bundlesDownloadProgress;
		private AssetBundleToDownload currentBundleToDownload;
		/// <summary>
		/// Set when UpdateAssetBundlesRMS falls back to embedded copies, and reset in PrepareList.
		/// </summary>
		private bool restoredFromEmbedded = false;
		private void ResetBundlesToDownloadList()
        {
			bundlesToDownloadList = null;
			bundlesDownloadProgress.Init(0);
			currentBundleToDownload = null;
        }
		#endregion

		public abstract void OnManagerNotReadyToUse(string fromWhere);
		public abstract void OnDownloadProgress(DownloadType downloadType, ulong nBytes);
		public abstract void OnDownloadFinished(DownloadType downloadType);
		public abstract void OnCommunicationError(DownloadType downloadType, int responseCode, string errorMessage);
		public abstract void OnNotEnoughDiskSpace(ulong neededToFree);
		public abstract void OnWaitingForUserConfirmationToUseMobileData(ulong totalSizeToDownload);
		public abstract void OnWrongHashForDownloadedBundle(AssetBundleToDownload bundle);
		public abstract void OnWrongVersionOrBuildTargetForDownloadedBundle(AssetBundleToDownload bundle);

		/// <summary>
		/// Mirrors the value into the static setting that Awake also initializes.
		/// </summary>
		public void SetOnUnloadUnloadAllLoadedObjects( bool newValue )
        {
			onUnloadUnloadAllLoadedObjects = newValue;
			AssetBundlesSettingsAbstract.onUnloadUnloadAllLoadedObjects = onUnloadUnloadAllLoadedObjects;
		}

		public ABState GetState()
        {
			return state;
        }

		public void SetState(ABState newState)
        {
			DebugLog("AssetBundlesManager:SetState(" + newState.ToString() + ") .... oldState:" + state.ToString());
			state = newState;
        }

		public bool IsInListDownloadState()
        {
			// Relies on the numeric ranges of ABState: list states are 300 to 399 and bundle
			// states are 400 to 499. A new state must be numbered inside the matching range.
			return ((GetState() >= ABState.LIST_DOWNLOAD_START) && (GetState() <= ABState.LIST_DOWNLOAD_DONE));
		}

		public bool IsInBundlesDownloadState()
		{
			return ((GetState() >= ABState.BUNDLES_DOWNLOAD_START) && (GetState() <= ABState.BUNDLES_DOWNLOAD_DONE));
		}

		protected StopDownloadsState GetStopDownloadsState()
        {
			return stopDownloads;
        }

		protected void SetStopDownloadsState(StopDownloadsState newState)
        {
			DebugLog("AssetBundlesManager:SetStopDownloadsState(" + newState.ToString() + ") .... oldStopDownloadsState:" + stopDownloads.ToString());
			stopDownloads = newState;
		}

		public void DisableDownloads()
        {
			if (GetStopDownloadsState() == StopDownloadsState.NONE)
			{
				SetStopDownloadsState(StopDownloadsState.TRY_TO_STOP);
			}
		}

		public void EnableDownloads()
        {
			if (GetStopDownloadsState() != StopDownloadsState.NONE)
			{
				SetStopDownloadsState(StopDownloadsState.NONE);
			}
		}

		/// <summary>
		/// Every state from 100 upward counts as ready, including the download error states. Only
		/// the awake states and NONE block the public calls.
		/// </summary>
		public virtual bool IsReadyToUse()
		{
			return ((GetState() >= ABState.READY_TO_USE));
		}

		public static AssetBundlesTarget GetCurrentTarget()
        {
			return AssetBundlesTarget.Android;
		}

		public AssetBundlesSettings GetSettings()
        {
			return abSettings;
		}

		public ulong GetBundlesDownloadTotal()
        {
			return bundlesDownloadProgress.totalStart;
		}

		public ulong GetBundlesDownloadRemaining()
        {
			// Clamped because both fields are ulong and the subtraction would wrap around instead
			// of going negative.
			return ((bundlesDownloadProgress.currentFileDownloaded > bundlesDownloadProgress.totalRemaining) ? 0 : (bundlesDownloadProgress.totalRemaining - bundlesDownloadProgress.currentFileDownloaded));
		}

		protected virtual void DebugLog(string debugText)
        {
			if (enableDebug)
			{
				Debug.Log(debugText);
			}
		}
		protected virtual void DebugError(string debugText)
        {
			Debug.LogError(debugText);
		}

		/// <summary>
		/// Forwards every value the inner routine yields and hands the last one to output. The
		/// async loaders below therefore always yield their result last. If nothing is yielded,
		/// output gets (T)null, which is null for reference types and throws for value types.
		/// </summary>
		public static IEnumerator RunAndGet<T>(IEnumerator target, Action<T> output)
		{
			object result = null;

			while (target.MoveNext())
			{
				result = target.Current;
				yield return result;
			}

			output((T)result);
		}

		/// <summary>
		/// Only the first instance registers itself. The cast requires the concrete component to be
		/// an AssetBundlesManager. Later instances remove only this component, not their
		/// GameObject.
		/// </summary>
		protected virtual void Awake()
        {
			if (AssetBundlesManager.Instance == null)
            {
				SetState(ABState.AWAKE_STARTED);
				AssetBundlesManager.Instance = (AssetBundlesManager)this;

				AssetBundlesSettingsAbstract.onUnloadUnloadAllLoadedObjects = onUnloadUnloadAllLoadedObjects;

				StartCoroutine(InitManager());
            }
			else
            {
				DestroyImmediate(this);
            }
		}

		/// <summary>
		/// STOPPED is reached only when no list or bundle download is in progress and the manager
		/// is ready. Until then DownloadFile keeps seeing TRY_TO_STOP and aborts.
		/// </summary>
		protected virtual void Update()
        {
			if((GetStopDownloadsState() == StopDownloadsState.TRY_TO_STOP) &&
				(GetState() >= ABState.READY_TO_USE) &&
				(GetState() != ABState.LIST_DOWNLOAD_IN_PROGRESS) &&
				(GetState() != ABState.BUNDLES_DOWNLOAD_IN_PROGRESS)
			)
            {
				SetStopDownloadsState(StopDownloadsState.STOPPED);
			}
		}

		/// <summary>
		/// If abSpecificData is missing, the state stays AWAKE_ERROR, so every public entry point
		/// reports not ready.
		/// </summary>
		private IEnumerator InitManager()
        {
			if (abSpecificData == null)
            {
				SetState(ABState.AWAKE_ERROR);
				DebugError("AssetBundlesManager:OnInit: abSpecificData is not set!");
            }
            else
            {
				abSettings = new AssetBundlesSettings();
				abUtils = new AssetBundlesUtils();

				yield return LoadAssetBundlesRMS();

				// AWAKE_COMPLETE is passed through immediately. Only READY_TO_USE stays set.
				SetState(ABState.AWAKE_COMPLETE);
				SetState(ABState.READY_TO_USE);
			}
        }

		/// <summary>
		/// The stored data goes down one of three paths: missing or unreadable means rebuild from
		/// the embedded list; a different stored version means delete that version's folder and
		/// rebuild; a different app version means reconcile the EMBEDDED entries with the current
		/// embedded list. The yields spread the file work over frames.
		/// </summary>
		private IEnumerator LoadAssetBundlesRMS()
        {
			// Loaded bundles are unloaded before the stored data is replaced.
			ClearRMS();
			bool needToSaveRMS = false;

			string rmsLocation = abSettings.rmsLocation();
			string rmsFileName = abSettings.rmsFileName;
			string stringFromRMS = abUtils.LoadStringFromFile(rmsLocation, rmsFileName, false);
			yield return null;

			bool createNewRMS = false;
			if (string.IsNullOrEmpty(stringFromRMS))
			{
				createNewRMS = true;
			}
			else
            {
				abRMS = JsonUtility.FromJson<AssetBundlesRMS>(stringFromRMS);
				if ((abRMS == null) || (abRMS.resources == null))
                {
					createNewRMS = true;
                }
				else if (abRMS.version != abSettings.currentVersion())
                {
					// Deletes the folder of the stored version, not the current one, and then
					// starts over.
					abUtils.DeleteDirectory(abSettings.rmsVersionLocation(abRMS.version), false);
					yield return null;

					createNewRMS = true;
                }
				else if (abRMS.lastAppVersion != Application.version)
				{
					LoadAssetBundlesEmbeddedList();
					yield return null;

					for (int i = 0; i < abRMS.resources.Count; ++i)
                    {
						if( abRMS.resources[i].assets != null)
						{
							AssetBundlesListElement embeddedElement = null;
							if ((abEmbeddedList != null) && (abEmbeddedList.resources != null) && (abEmbeddedList.resources.Count > 0))
							{
								embeddedElement = abEmbeddedList.FindListElement(abRMS.resources[i].type);
							}

							// Iterates backwards so that RemoveAt does not shift entries not yet
							// visited.
							for (int j = abRMS.resources[i].assets.Count - 1; j >= 0; --j)
							{
								if (abRMS.resources[i].assets[j].loc == AssetBundleLocation.EMBEDDED)
								{
									bool foundEmbedded = false;
									if( (embeddedElement != null) && (embeddedElement.assets != null) )
                                    {
										AssetBundlesListElementAsset embeddedElementAsset = embeddedElement.FindListElementAsset(abRMS.resources[i].assets[j].name);
										if ((embeddedElementAsset != null) && (embeddedElementAsset.loc == AssetBundleLocation.EMBEDDED))
										{
											foundEmbedded = true;
										}
									}

									// An EMBEDDED entry that the current embedded list no longer
									// marks EMBEDDED is dropped.
									if (!foundEmbedded)
									{
										abRMS.resources[i].assets.RemoveAt(j);
									}
								}
							}
						}
					}

					if ((abEmbeddedList != null) && (abEmbeddedList.resources != null) && (abEmbeddedList.resources.Count > 0))
					{
						for (int i = 0; i < abEmbeddedList.resources.Count; ++i)
						{
							// Downloaded entries are kept and embedded ones are overwritten. The
							// guard above ensures abEmbeddedList is not null here.
							RestoreGroupFromEmbedded(abEmbeddedList.resources[i].type, false, true);
							yield return null;
						}
					}

					abRMS.lastAppVersion = Application.version;
					needToSaveRMS = true;
				}
			}

			if (createNewRMS)
            {
				abRMS = new AssetBundlesRMS(abSettings.currentVersion());
				LoadAssetBundlesEmbeddedList();
				yield return null;

				// A fresh store starts as a copy of the embedded list with every asset marked
				// EMBEDDED. Each embedded group's assets list must be non-null.
				if ((abEmbeddedList != null) && (abEmbeddedList.resources != null))
				{
					for (int i = 0; i < abEmbeddedList.resources.Count; ++i)
					{
						AssetBundlesListElement _ABListElement = new AssetBundlesListElement(abEmbeddedList.resources[i].type);
						_ABListElement.address = abEmbeddedList.resources[i].address;
						_ABListElement.assets_hash = abEmbeddedList.resources[i].assets_hash;
						for (int ii = 0; ii < abEmbeddedList.resources[i].assets.Count; ++ii)
						{
							AssetBundlesListElementAsset _ABListElementAsset = new AssetBundlesListElementAsset(abEmbeddedList.resources[i].assets[ii]);
							_ABListElementAsset.loc = AssetBundleLocation.EMBEDDED;
							_ABListElement.assets.Add(_ABListElementAsset);
						}
						abRMS.resources.Add(_ABListElement);
					}
				}
				needToSaveRMS = true;
			}

			if(needToSaveRMS)
            {
                SaveAssetBundlesRMS();
				needToSaveRMS = false;
            }

			yield return null;
		}

		/// <summary>
		/// Creates the folder first. Encryption follows abSpecificData.enableEncryption.
		/// </summary>
		private void SaveAssetBundlesRMS()
		{
			if ( abRMS != null)
            {
				string rmsLocation = GetSettings().rmsLocation();
				string rmsFileName = GetSettings().rmsFileName;
				abUtils.CreateDirectory(rmsLocation);
				abUtils.SaveStringToFile(abSpecificData.enableEncryption, rmsLocation, rmsFileName, JsonUtility.ToJson(abRMS, true));
			}
		}

		/// <summary>
		/// Read at most once per manager. If the file is missing or empty, abEmbeddedList stays
		/// null and is not read again.
		/// </summary>
		private void LoadAssetBundlesEmbeddedList()
		{
			if (abEmbeddedListLoaded == false)
            {
				abEmbeddedList = null;
				string fileLoc = GetSettings().platformEmbeddedLocation(AssetBundlesTarget.Android);
				string stringFromFile = abUtils.LoadStringFromFile(fileLoc, GetSettings().listFileName, true);
				if (!string.IsNullOrEmpty(stringFromFile))
				{
					abEmbeddedList = JsonUtility.FromJson<AssetBundlesList>(stringFromFile);
				}
				abEmbeddedListLoaded = true;
			}
		}

		/// <summary>
		/// A group missing from the store, or one with a different hash, needs an update. abRMS
		/// must already be loaded.
		/// </summary>
		public bool CheckIfAssetBundlesGroupNeedsUpdate(AssetBundlesGroupsTypes groupType, string assetsHash)
        {
			bool bNeedsUpdate = false;

			AssetBundlesListElement inRMS = abRMS.FindListElement(groupType);
			if ((inRMS == null) || (inRMS.assets_hash != assetsHash))
			{
				bNeedsUpdate = true;
			}

			return bNeedsUpdate;
		}

		/// <summary>
		/// The trailing separator stops "/data/ab" from counting as inside "/data/a". A null or
		/// empty folder means the current directory. The comparison is ordinal, so case matters.
		/// </summary>
		private static bool IsInsideFolder(string folder, string fullName)
		{
			string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? Directory.GetCurrentDirectory() : folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string targetFull = Path.GetFullPath(fullName);
			return targetFull.StartsWith(baseFull, StringComparison.Ordinal);
		}

		/// <summary>
		/// Deletes only when the combined path stays inside the folder. Otherwise nothing happens
		/// and no error is reported.
		/// </summary>
		private void DeleteBundleFile(string folder, string fileName)
		{
			string fullName = Path.Combine(folder, fileName);
			if (IsInsideFolder(folder, fullName))
			{
				abUtils.DeleteFile(fullName);
			}
		}

		private IEnumerator DownloadFile(string fileName, string fileSourceLocation, string fileDestinationLocation, DownloadProgressCallback progressCallback, DownloadDoneCallback doneCallback, DownloadErrorCallback errorCallback )
		{
			DebugLog("AssetBundlesManager:DownloadFile: " + fileName + " from: " + fileSourceLocation);

			currentDownloadedSize = 0;
			currentDownloadFileData.Set(fileName, fileSourceLocation, fileDestinationLocation, progressCallback, doneCallback, errorCallback);
			bool bIsInListDownloadState = IsInListDownloadState();

			if ( abUtils.InternetReachability() )
			{
				// Path.Combine uses the platform separator, and backslashes are replaced so the
				// result is a valid URL.
				string fileSourceFullName = Path.Combine(fileSourceLocation, fileName).Replace('\\', '/'); // Normalize String
                bool bSaveOnDisk = !string.IsNullOrEmpty(fileDestinationLocation);
				// Without a destination, the file name is only a label passed to the callbacks.
				string fileDestinationFullName = bSaveOnDisk ? Path.Combine(fileDestinationLocation, fileName) : fileName;

				// Rejects names that resolve outside the destination folder, such as "../x",
				// before any request is made.
				if (bSaveOnDisk && !IsInsideFolder(fileDestinationLocation, fileDestinationFullName))
				{
					SetState((bIsInListDownloadState ? ABState.LIST_DOWNLOAD_ERROR : ABState.BUNDLES_DOWNLOAD_ERROR));
					// No null check on errorCallback. Every call in this class passes one.
					errorCallback(fileName, -1, "invalidFileName");
					yield break;
				}

				
				using (UnityWebRequest currentRequest = UnityWebRequest.Get(fileSourceFullName))
				{
					if (bSaveOnDisk)
					{
						abUtils.CreateDirectory(fileDestinationLocation);

						// only when stream size is too big
						if (!bIsInListDownloadState)
						{
							// Bundles stream straight to disk. The list stays in memory because
							// its text is parsed, and only large bundle files need streaming.
							// removeFileOnAbort drops the partial file if the request is aborted.
							currentRequest.downloadHandler = new DownloadHandlerFile(fileDestinationFullName);
							((DownloadHandlerFile)currentRequest.downloadHandler).removeFileOnAbort = true;
						}
					}

					AsyncOperation asyncOp = currentRequest.SendWebRequest();

					// Runs until the request is done and either a network error occurred or the
					// handler finished. When downloads are stopped, Abort is called on each pass
					// without yielding, so the loop ends only once the aborted operation reports
					// done.
					while ( (!asyncOp.isDone || !currentRequest.isNetworkError) && (!asyncOp.isDone || !currentRequest.downloadHandler.isDone))
					{
						DebugLog("AssetBundlesManager:DownloadFile: " + currentRequest.downloadedBytes + " bytes : " + (currentRequest.downloadProgress * 100f) + "%");
						DebugLog("AssetBundlesManager:DownloadFile: isNetworkError=" + currentRequest.isNetworkError + " asyncOp=" + asyncOp.isDone + " downloadHandler=" + currentRequest.downloadHandler.isDone);

						ulong downloadedBytes = (ulong)currentRequest.downloadedBytes;
						if (progressCallback != null)
						{
							// Reports only the bytes added since the previous tick. For example,
							// 1000 then 2500 downloaded bytes give callbacks of 1000 and then
							// 1500. currentDownloadedSize is updated after the callback, so inside
							// the callback it still holds the previous total.
							progressCallback(fileName, currentRequest.downloadProgress, downloadedBytes - currentDownloadedSize);
							currentDownloadedSize = downloadedBytes;
						}

						if (GetStopDownloadsState() == StopDownloadsState.NONE)
						{
							yield return null; // wait for a frame before continuing
						}
						else
						{
							currentRequest.Abort(); // stop the current process
						}
					}

					// When a stop was requested, neither success nor failure is reported here. The
					// forced-stop error below covers it.
					if (GetStopDownloadsState() == StopDownloadsState.NONE)
					{
						if (currentRequest.isNetworkError)
						{
							SetState((bIsInListDownloadState ? ABState.LIST_DOWNLOAD_ERROR : ABState.BUNDLES_DOWNLOAD_ERROR));
							errorCallback(fileName, -1, currentRequest.error);
						}
						else if (!abUtils.IsResponseCodeOK(currentRequest.responseCode))
						{
							SetState((bIsInListDownloadState ? ABState.LIST_DOWNLOAD_ERROR : ABState.BUNDLES_DOWNLOAD_ERROR));
							errorCallback(fileName, (int)currentRequest.responseCode, string.Empty);
						}
						else
						{
							bool bLocalFileDownload = (currentRequest.downloadHandler is DownloadHandlerFile);

							// Only in-memory downloads with a destination are written here. The
							// list download passes no destination, so nothing is written for it.
							if ((!bLocalFileDownload) && (bSaveOnDisk))
							{
								File.WriteAllBytes(fileDestinationFullName, currentRequest.downloadHandler.data);
							}

							// Runs before the done callback. Inside the callback,
							// IsCurrentDownloadFileDataSet is already false, so Retry from there
							// falls through to the bundle queue. This also zeroes
							// currentDownloadedSize before nBytesDownloaded is computed below.
							ResetCurrentDownloadFileData();
							if (doneCallback != null)
							{
								if (bLocalFileDownload)
								{
									((DownloadHandlerFile)currentRequest.downloadHandler).removeFileOnAbort = false;
								}
								// With a file handler, the bytes are on disk and handler text is
								// not read. Callers get a fixed marker string instead.
								string sDownloaded = bLocalFileDownload ? "WARNING: Don't use this! The data was saved on disk!" : currentRequest.downloadHandler.text;
								ulong nBytesDownloaded = (ulong)currentRequest.downloadedBytes - currentDownloadedSize;
								doneCallback(fileName, sDownloaded, nBytesDownloaded);
							}
						}
					}
				}
			}
			else
            {
				if (GetStopDownloadsState() == StopDownloadsState.NONE)
				{
					SetState(bIsInListDownloadState ? ABState.LIST_DOWNLOAD_NO_INTERNET_ERROR : ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR);
					errorCallback(fileName, abUtils.NoInternetReachabilityErrorCode(), string.Empty);
				}
			}

			// Any stop request makes the download end as an error with DOWNLOAD_FORCE_STOPPED.
			// This includes the no-internet branch, which stays silent above while stopping.
			if (GetStopDownloadsState() != StopDownloadsState.NONE)
			{
				SetState((bIsInListDownloadState ? ABState.LIST_DOWNLOAD_ERROR : ABState.BUNDLES_DOWNLOAD_ERROR));
				errorCallback(fileName, -1, "DOWNLOAD_FORCE_STOPPED");
			}
		}

		/// <summary>
		/// Restarts the interrupted file if one is pending, and otherwise restarts the remaining
		/// bundle queue.
		/// </summary>
		public void Retry()
        {
            if (IsReadyToUse())
			{
				if (IsCurrentDownloadFileDataSet())
				{
					SetState((IsInListDownloadState() ? ABState.LIST_DOWNLOAD_IN_PROGRESS : ABState.BUNDLES_DOWNLOAD_IN_PROGRESS));
					StartCoroutine(DownloadFile(
						currentDownloadFileData.name,
						currentDownloadFileData.fileUrl,
						currentDownloadFileData.localFilePath,
						currentDownloadFileData.progressCallback,
						currentDownloadFileData.doneCallback,
						currentDownloadFileData.errorCallback
					));
				}
				else if ((bundlesToDownloadList != null) && (bundlesToDownloadList.Count > 0))
				{
					StartDownloadAssets(bundlesToDownloadList);
				}
			}
            else
			{
				OnManagerNotReadyToUse("Retry");
			}
		}

		/// <summary>
		/// A null list selects every AssetBundlesGroupsTypes value defined in 0 to 511, and values
		/// outside that range are left out. A non-null list is stored by reference, not copied.
		/// </summary>
		public void PrepareList( List<AssetBundlesGroupsTypes> assetBundlesGroupsTypesList = null )
        {
			restoredFromEmbedded = false;
			ResetCurrentDownloadFileData();
			ResetBundlesToDownloadList();

			if (assetBundlesGroupsTypesList == null)
            {
				assetBundlesGroupTypesListToUpdate = new List<AssetBundlesGroupsTypes>();
				assetBundlesGroupTypesListToUpdate.Clear();

				for (int i = 0; i < 512; ++i)
				{
					if (Enum.IsDefined(typeof(AssetBundlesGroupsTypes), i))
					{
						assetBundlesGroupTypesListToUpdate.Add((AssetBundlesGroupsTypes)i);
					}
				}
			}
			else
            {
				assetBundlesGroupTypesListToUpdate = assetBundlesGroupsTypesList;
			}
		}

		/// <summary>
		/// With startDownloadFile false, only the group list is prepared. The not-ready path waits
		/// one frame before notifying.
		/// </summary>
		public virtual IEnumerator DownloadList(List<AssetBundlesGroupsTypes> assetBundlesGroupsTypesList = null, bool startDownloadFile = true)
        {
            if (IsReadyToUse())
            {
				SetState(ABState.LIST_DOWNLOAD_START);
				PrepareList(assetBundlesGroupsTypesList);
				SetState(ABState.LIST_DOWNLOAD_READY);

				if (startDownloadFile)
				{
					SetState(ABState.LIST_DOWNLOAD_IN_PROGRESS);
					string assetBundleListSourceLocation = abSettings.serverAssetBundlesListLocation(AssetBundlesTarget.Android);
					// The list is kept in memory (no destination) and has no progress callback.
					yield return StartCoroutine(DownloadFile(abSettings.listFileName, assetBundleListSourceLocation, null, null, ListDownloadDoneCallback, ListDownloadErrorCallback));
				}
				else
				{
					yield return null;
				}
			}
            else
			{
				yield return null;
				OnManagerNotReadyToUse("DownloadList");
			}
		}

		public List<AssetBundlesGroupsTypes> GetAssetBundlesGroupsTypeListToUpdate()
        {
			return assetBundlesGroupTypesListToUpdate;
		}

		void ListDownloadDoneCallback(string fileName, string sDownloaded, ulong nBytes)
		{
			DebugLog("AssetBundlesManager:ListDownloadDoneCallback");
			// The text is decrypted before parsing. A failure while parsing or while updating the
			// store is reported as parsingError.
			sDownloaded = abUtils.StringDecrypt(sDownloaded);

			AssetBundlesList downloadedList = null;
			try
			{
				downloadedList = JsonUtility.FromJson<AssetBundlesList>(sDownloaded);
				UpdateAssetBundlesRMS(downloadedList);
			}
			catch (Exception ex)
			{
				DebugLog("Error parsing response for resource API Call - exception: " + ex);
				SetState(ABState.LIST_DOWNLOAD_ERROR);
				OnCommunicationError(DownloadType.LIST, -1, "parsingError");
			}
		}

		void ListDownloadErrorCallback(string fileName, int responseCode, string errorMessage)
        {
			DebugLog("AssetBundlesManager:ListDownloadDoneCallback: responseCode=" + responseCode + ", errorMessage=" + errorMessage);

			OnCommunicationError(DownloadType.LIST, responseCode, errorMessage);
		}

		public bool WasRestoredFromEmbedded()
        {
			return restoredFromEmbedded;
		}

		public AssetBundlesListElement GetRMSAssetBundlesListElement(AssetBundlesGroupsTypes groupType)
		{
			return abRMS.FindListElement(groupType);
		}


		/// <summary>
		/// Only groups chosen by PrepareList are considered, so PrepareList must have run first. A
		/// null list still ends in LIST_DOWNLOAD_DONE with no changes.
		/// </summary>
		public void UpdateAssetBundlesRMS(AssetBundlesList downloadedList)
        {
			DebugLog("AssetBundlesManager:UpdateAssetBundlesRMS");

            if (IsReadyToUse())
            {

                bool bHadChanges = false;

                if (downloadedList != null)
                {
                    LoadAssetBundlesEmbeddedList();

                    foreach (AssetBundlesGroupsTypes updateType in assetBundlesGroupTypesListToUpdate)
                    {
                        AssetBundlesListElement inRMS = abRMS.FindListElement(updateType);
                        if (inRMS == null)
                        {
                            // Add the new group
                            bHadChanges = true;
                            inRMS = new AssetBundlesListElement(updateType);
                            abRMS.resources.Add(inRMS);
                        }

                        AssetBundlesListElement inDownloaded = downloadedList.FindListElement(updateType);
                        // A group is rewritten only when it is present in the download and its
                        // hash differs.
                        if ((inDownloaded != null) && (inRMS.assets_hash != inDownloaded.assets_hash))
                        {
                            bHadChanges = true;
                            inRMS.address = inDownloaded.address;
                            inRMS.assets_hash = inDownloaded.assets_hash;

                            // Clean Old Elements
                            if (inRMS.assets != null)
                            {
                                bool unloadPreviousElements = abSpecificData.IsGroupWithDependencies(inRMS.type);
                                AssetBundlesListElement inEmbedded = (abEmbeddedList != null) ? abEmbeddedList.FindListElement(updateType) : null;
                                AssetBundlesListElementAsset inDownloadedAsset;
                                AssetBundlesListElementAsset inEmbeddedAsset;

                                // Iterates backwards because entries can be removed. EMBEDDED
                                // entries are never touched here.
                                for (int indexRMS = inRMS.assets.Count - 1; indexRMS >= 0; --indexRMS)
                                {
                                    if (inRMS.assets[indexRMS].loc != AssetBundleLocation.EMBEDDED)
                                    {
                                        //... Search in ab downloaded list asset
                                        inDownloadedAsset = (inDownloaded != null) ? inDownloaded.FindListElementAsset(inRMS.assets[indexRMS].name) : null;
                                        if (inDownloadedAsset == null)
                                        {
                                            if (inRMS.assets[indexRMS].loc == AssetBundleLocation.DOWNLOADED)
                                            {
                                                // In groups with dependencies, stale downloaded
                                                // files are unloaded and deleted. In other groups
                                                // they are kept as DOWNLOADED_OLD.
                                                if (unloadPreviousElements)
                                                {
                                                    inRMS.assets[indexRMS].UnloadAssetBundle();
                                                    DeleteBundleFile(abSettings.rmsGroupVersionLocation(abRMS.version, inRMS.type), inRMS.assets[indexRMS].name);

                                                    inRMS.assets[indexRMS].loc = AssetBundleLocation.NONE;
                                                }
                                                else
                                                {
                                                    inRMS.assets[indexRMS].loc = AssetBundleLocation.DOWNLOADED_OLD;
                                                }
                                            }
                                            else if (inRMS.assets[indexRMS].loc == AssetBundleLocation.TO_DOWNLOAD)
                                            {
                                                inRMS.assets[indexRMS].loc = AssetBundleLocation.NONE;
                                            }

                                            // An entry left with no location is restored from the
                                            // embedded copy if there is one, and removed
                                            // otherwise.
                                            if (inRMS.assets[indexRMS].loc == AssetBundleLocation.NONE)
                                            {
                                                inEmbeddedAsset = (inEmbedded != null) ? inEmbedded.FindListElementAsset(inRMS.assets[indexRMS].name) : null;
                                                if ((inEmbeddedAsset != null) && (inEmbeddedAsset.loc == AssetBundleLocation.EMBEDDED))
                                                {
                                                    // Restore embedded
                                                    inRMS.assets[indexRMS].CopyFrom(inEmbeddedAsset);
                                                    restoredFromEmbedded = true;
                                                }
                                                else
                                                {
                                                    inRMS.assets.RemoveAt(indexRMS);
                                                }
                                            }
                                        }
                                    }
                                }

                            }

                            // Update
                            if (inDownloaded.assets != null)
                            {
                                AssetBundlesListElementAsset inRMSAsset;
                                for (int downloadedIndex = 0; downloadedIndex < inDownloaded.assets.Count; ++downloadedIndex)
                                {
                                    inRMSAsset = inRMS.FindListElementAsset(inDownloaded.assets[downloadedIndex].name);
                                    if (inRMSAsset == null)
                                    {
                                        bHadChanges = true;
                                        inRMSAsset = new AssetBundlesListElementAsset(inDownloaded.assets[downloadedIndex]);
                                        inRMSAsset.loc = AssetBundleLocation.TO_DOWNLOAD;
                                        inRMS.assets.Add(inRMSAsset);
                                    }
                                    else if (AreDifferent(inRMSAsset, inDownloaded.assets[downloadedIndex]))
                                    {
                                        bHadChanges = true;
                                        // The old bundle is unloaded before its data is replaced.
                                        // The file on disk is left as is until the new download
                                        // overwrites it.
                                        inRMSAsset.UnloadAssetBundle();
                                        inRMSAsset.CopyFrom(inDownloaded.assets[downloadedIndex]);
                                        inRMSAsset.loc = AssetBundleLocation.TO_DOWNLOAD;
                                    }
                                }
                            }
                        }
                    }
                }

                if (bHadChanges)
                {
                    SaveAssetBundlesRMS();
                    bHadChanges = false;
                }

                // Reached even when nothing changed. The store is saved only when something did
                // change.
                SetState(ABState.LIST_DOWNLOAD_DONE);
                OnDownloadFinished(DownloadType.LIST);

			}
            else
			{
				OnManagerNotReadyToUse("UpdateAssetBundlesRMS");
			}
		}

		/// <summary>
		/// Compares data_hash when both sides have one, and otherwise falls back to hash. If one
		/// side's data_hash is empty, only hash decides. Two nulls are equal.
		/// </summary>
		bool AreDifferent(AssetBundlesListElementAsset pElement1, AssetBundlesListElementAsset pElement2)
		{
			bool bIsDiff = false;

			if ((pElement1 == null) || (pElement2 == null))
            {
				bIsDiff = (pElement1 != pElement2);
            }
			else if (string.IsNullOrEmpty(pElement1.data_hash) || string.IsNullOrEmpty(pElement2.data_hash))
            {
				bIsDiff = (pElement1.hash != pElement2.hash);
			}
			else if (pElement1.data_hash != pElement2.data_hash)
			{
				bIsDiff = true;
			}
			return bIsDiff;
		}

		/// <summary>
		/// The check fails if any asset is TO_DOWNLOAD or NONE. A group missing from the store
		/// counts as intact.
		/// </summary>
		public bool CheckGroupIntegrity(AssetBundlesGroupsTypes groupType)
        {
			bool bIntegrityOK = true;
			AssetBundlesListElement RMS_group_info = abRMS.FindListElement(groupType);
			if ((RMS_group_info != null) && (RMS_group_info.assets != null) )
            {
				for (int assetIndex = 0; assetIndex < RMS_group_info.assets.Count; ++assetIndex)
                {
					if ((RMS_group_info.assets[assetIndex].loc == AssetBundleLocation.TO_DOWNLOAD) || (RMS_group_info.assets[assetIndex].loc == AssetBundleLocation.NONE))
                    {
						bIntegrityOK = false;
                    }
                }
            }

			return bIntegrityOK;
		}

		/// <summary>
		/// abEmbeddedList must be non-null, since it is dereferenced below. With keepDownloadedInfo
		/// false, downloaded files are deleted and the group is emptied first. Embedded assets then
		/// overwrite matching entries, and downloaded files of overwritten entries are deleted.
		/// </summary>
		public void RestoreGroupFromEmbedded(AssetBundlesGroupsTypes groupType, bool saveIfChanged, bool keepDownloadedInfo)
		{
			LoadAssetBundlesEmbeddedList();

			AssetBundlesListElement RMS_group_info = abRMS.FindListElement(groupType);
			AssetBundlesListElement EMBEDDED_group_info = abEmbeddedList.FindListElement(groupType);
			bool bGroupChanged = false;

			if (!keepDownloadedInfo)
            {
				if ((RMS_group_info != null) && (RMS_group_info.assets != null) && (RMS_group_info.assets.Count > 0))
                {
					for (int assetIndex = 0; assetIndex < RMS_group_info.assets.Count; ++assetIndex)
					{
						if (RMS_group_info.assets[assetIndex].IsDownloaded() )
						{
							DeleteBundleFile(abSettings.rmsGroupVersionLocation(abRMS.version, RMS_group_info.type), RMS_group_info.assets[assetIndex].name);
						}
					}
					RMS_group_info.assets.Clear();
					RMS_group_info.UpdateAssetsHash(abUtils);

					bGroupChanged = true;
				}
			}

			if ((EMBEDDED_group_info != null) && (EMBEDDED_group_info.assets != null) && (EMBEDDED_group_info.assets.Count > 0))
			{
				// create group if it not exist
				if (RMS_group_info == null)
                {
					RMS_group_info = new AssetBundlesListElement(EMBEDDED_group_info.type);
					abRMS.resources.Add(RMS_group_info);
				}

				AssetBundlesListElementAsset RMS_element_asset;
				for (int assetIndex = 0; assetIndex < EMBEDDED_group_info.assets.Count; ++assetIndex)
                {
					// create asset if it not exist
					RMS_element_asset = RMS_group_info.FindListElementAsset(EMBEDDED_group_info.assets[assetIndex].name);
					if (RMS_element_asset == null)
                    {
						RMS_element_asset = new AssetBundlesListElementAsset(EMBEDDED_group_info.assets[assetIndex]);
						RMS_group_info.assets.Add(RMS_element_asset);
					}
					else
                    {
						if(RMS_element_asset.IsDownloaded() )
                        {
							RMS_element_asset.UnloadAssetBundle();
							DeleteBundleFile(abSettings.rmsGroupVersionLocation(abRMS.version, RMS_group_info.type), RMS_element_asset.name);
						}

						RMS_element_asset.CopyFrom(EMBEDDED_group_info.assets[assetIndex]);
					}
					// Cleared so the next lookup loads the bundle again from its new location.
					RMS_element_asset.assetBundle = null;
				}

				// Replaces the hash computed above whenever the embedded group has assets.
				RMS_group_info.assets_hash = EMBEDDED_group_info.assets_hash;

				bGroupChanged = true;
            }

			if (saveIfChanged && bGroupChanged)
            {
				SaveAssetBundlesRMS();
            }
		}

		/// <summary>
		/// The search stops at the first name match. It returns null when that match is not
		/// TO_DOWNLOAD, even if another group holds a TO_DOWNLOAD bundle with the same name.
		/// </summary>
		public AssetBundleToDownload GetAssetBundleToDownload(string assetBundleName, AssetBundlesGroupsTypes groupType = AssetBundlesGroupsTypes.UNASSIGNED)
		{
			AssetBundleToDownload result = null;

			bool bFounded = false;
			if (abRMS.resources != null)
            {
				for (int resourceIndex = 0; (resourceIndex < abRMS.resources.Count) && !bFounded; ++resourceIndex)
				{
					if((groupType == AssetBundlesGroupsTypes.UNASSIGNED) || (abRMS.resources[resourceIndex].type == groupType))
                    {
						if (abRMS.resources[resourceIndex].assets != null)
						{
							for (int assetIndex = 0; (assetIndex < abRMS.resources[resourceIndex].assets.Count) && !bFounded; ++assetIndex)
							{
								if (abRMS.resources[resourceIndex].assets[assetIndex].name == assetBundleName)
								{
									bFounded = true;
									if (abRMS.resources[resourceIndex].assets[assetIndex].loc == AssetBundleLocation.TO_DOWNLOAD)
									{
										result = new AssetBundleToDownload(
											abRMS.resources[resourceIndex].type,
											abRMS.resources[resourceIndex].address,
											abRMS.resources[resourceIndex].assets[assetIndex]
										);
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		private ulong GetBundlesListSizeOnDisk(List<AssetBundleToDownload> bundlesList)
        {
			ulong totalSize = 0;

			if ((bundlesList != null) && (bundlesList.Count > 0))
			{
				for (int i = 0; i < bundlesList.Count; ++i)
				{
					if (bundlesList[i].elementAsset != null)
					{
						totalSize += bundlesList[i].elementAsset.size;
					}
				}
			}

			return totalSize;
		}

		/// <summary>
		/// The caller's list is sorted and deduplicated in place. Bundles are queued in group value
		/// order, not in the caller's order.
		/// </summary>
		public void StartDownloadAllAssetsFromGroups(List<AssetBundlesGroupsTypes> groupTypeList)
        {
			DebugLog("AssetBundlesManager:StartDownloadAllAssetsFromGroups");

            if (IsReadyToUse())
            {
				List<AssetBundleToDownload> toDownloadList = new List<AssetBundleToDownload>();
				toDownloadList.Clear();

				if (groupTypeList != null)
				{
					// remove doubles from group order list
					groupTypeList.Sort();
					for (int i = groupTypeList.Count - 1; i > 0; --i)
					{
						if (groupTypeList[i] == groupTypeList[i - 1])
						{
							groupTypeList.RemoveAt(i);
						}
					}

					AssetBundlesListElement element = null;
					for (int groupIndex = 0; groupIndex < groupTypeList.Count; ++groupIndex)
					{
						element = abRMS.FindListElement(groupTypeList[groupIndex]);

						if ((element != null) && (element.assets != null))
						{
							for (int assetIndex = 0; assetIndex < element.assets.Count; ++assetIndex)
							{
								if (element.assets[assetIndex].loc == AssetBundleLocation.TO_DOWNLOAD)
								{
									toDownloadList.Add(new AssetBundleToDownload(element.type, element.address, element.assets[assetIndex]));
								}
							}
						}
					}
				}

				StartDownloadAssets(toDownloadList);
			}
            else
            {
				OnManagerNotReadyToUse("StartDownloadAllAssetsFromGroups");
			}
		}

		public void StartDownloadAllAssetsFromGroup(AssetBundlesGroupsTypes groupType)
		{
			DebugLog("AssetBundlesManager:StartDownloadAllAssetsFromGroup");

			if (IsReadyToUse())
            {
				List<AssetBundlesGroupsTypes> types = new List<AssetBundlesGroupsTypes>();
				types.Add(groupType);

				StartDownloadAllAssetsFromGroups(types);
			}
            else
            {
				OnManagerNotReadyToUse("StartDownloadAllAssetsFromGroup");
			}
		}

		/// <summary>
		/// Filters the caller's list in place and keeps a reference to it. Retry restarts from
		/// whatever is left in it.
		/// </summary>
		public void StartDownloadAssets(List<AssetBundleToDownload> bundlesList)
        {
			DebugLog("AssetBundlesManager:StartDownloadAssets");

            if (IsReadyToUse())
            {
				SetState(ABState.BUNDLES_DOWNLOAD_START);

				bundlesToDownloadList = bundlesList;

				// keep only TO_DOWNLOAD
				if ((bundlesToDownloadList != null) && (bundlesToDownloadList.Count > 0))
				{
					for (int i = bundlesToDownloadList.Count - 1; i >= 0; --i)
					{
						if ((bundlesToDownloadList[i].elementAsset == null) || (bundlesToDownloadList[i].elementAsset.loc != AssetBundleLocation.TO_DOWNLOAD))
						{
							bundlesToDownloadList.RemoveAt(i);
						}
					}
				}

				// totalStart is fixed for the batch. totalRemaining is recomputed for each file.
				bundlesDownloadProgress.Init(GetBundlesListSizeOnDisk(bundlesToDownloadList));

				StartDownloadBundleFromList();
			}
            else
			{
				OnManagerNotReadyToUse("StartDownloadAssets");
			}
		}


		private void StartDownloadBundleFromList()
        {
			ResetCurrentDownloadFileData();

			if ((bundlesToDownloadList == null) || (bundlesToDownloadList.Count == 0))
			{
				SetState(ABState.BUNDLES_DOWNLOAD_DONE);
				OnDownloadFinished(DownloadType.ASSET_BUNDLE);

				ResetBundlesToDownloadList();
			}
			else
			{
				// Recomputed for every file from what is still queued, before the head is removed.
				// With queued files of 10, 20 and 30 MB this gives 60 MB. After 4 MB of the first
				// file, GetBundlesDownloadRemaining reports 56 MB.
				bundlesDownloadProgress.totalRemaining = GetBundlesListSizeOnDisk(bundlesToDownloadList);
				bundlesDownloadProgress.currentFileDownloaded = 0;

				ulong availableSpace = abUtils.GetAvailableSpace();
				// Uses >=, so exactly enough space also fails. With 300 MB remaining, a 50 MB
				// buffer and 340 MB available, this reports 10 MB to free. The subtraction below
				// cannot wrap, because this branch only runs when the sum is at least
				// availableSpace.
				if ((bundlesDownloadProgress.totalRemaining + abSettings.minDiskSpaceBuffer()) >= availableSpace)
				{
					SetState(ABState.BUNDLES_DOWNLOAD_DISK_SPACE_ERROR);
					OnNotEnoughDiskSpace((bundlesDownloadProgress.totalRemaining + abSettings.minDiskSpaceBuffer()) - availableSpace);
				}
				else if (abUtils.InternetReachability())
				{
					// The mobile-data gate stops before anything is dequeued. Setting
					// ignoreWaitingForUserConfirmationToUseMobileData and calling Retry resumes
					// the same queue.
					if ( !ignoreWaitingForUserConfirmationToUseMobileData && abUtils.InternetReachabilityViaMobileData() && waitingForUserConfirmationToUseMobileData)
					{
						SetState(ABState.BUNDLES_DOWNLOAD_MOBILE_DATA_WARNING);
						OnWaitingForUserConfirmationToUseMobileData(bundlesDownloadProgress.totalRemaining);
					}
					else
					{
						SetState(ABState.BUNDLES_DOWNLOAD_IN_PROGRESS);
						// The head is removed before its download starts. Hash and version
						// failures put it back at index 0, so Retry resumes with the same bundle.
						currentBundleToDownload = bundlesToDownloadList[0];
						bundlesToDownloadList.RemoveAt(0);
						// An empty group address falls back to the platform server location for
						// the group.
						string downloadFrom = string.IsNullOrEmpty(currentBundleToDownload.address) ? abSettings.groupPlatformServerLocation(AssetBundlesTarget.Android, currentBundleToDownload.type) : currentBundleToDownload.address;
						// Files are stored under the current version's folder. Deletions elsewhere
						// use abRMS.version, which LoadAssetBundlesRMS keeps equal to it.
						string localBundlePath = abSettings.rmsGroupVersionLocation(abSettings.currentVersion(), currentBundleToDownload.type);
						StartCoroutine(DownloadFile(
							currentBundleToDownload.elementAsset.name,
							downloadFrom,
							localBundlePath,
							BundleDownloadProgressCallback,
							BundleDownloadDoneCallback,
							BundleDownloadErrorCallback
						));
					}
				}
				else
				{
					SetState(ABState.BUNDLES_DOWNLOAD_NO_INTERNET_ERROR);
					// Reported with the name of the first queued bundle. The queue is left
					// unchanged, so Retry can restart it.
					BundleDownloadErrorCallback(bundlesToDownloadList[0].elementAsset.name, abUtils.NoInternetReachabilityErrorCode(), string.Empty);
				}
			}
		}
			

		public void BundleDownloadProgressCallback(string fileName, float fProgress, ulong nBytes )
        {
			bundlesDownloadProgress.currentFileDownloaded = currentDownloadedSize;
			OnDownloadProgress(DownloadType.ASSET_BUNDLE, nBytes);
		}
		public void BundleDownloadDoneCallback(string fileName, string sDownloaded, ulong nBytes)
        {
			bundlesDownloadProgress.currentFileDownloaded = currentDownloadedSize;
			OnDownloadProgress(DownloadType.ASSET_BUNDLE, nBytes);

			string localBundlePath = abSettings.rmsGroupVersionLocation(abSettings.currentVersion(), currentBundleToDownload.type);
			string fileLocalFullName = Path.Combine(localBundlePath, currentBundleToDownload.elementAsset.name);
			string fileMD5 = abUtils.GetFileMD5(fileLocalFullName);
			// The MD5 of the file on disk must equal the hash in the list. Otherwise the file is
			// deleted and the bundle requeued, and the queue halts until Retry.
			if (fileMD5 != currentBundleToDownload.elementAsset.hash )
            {
				abUtils.DeleteFile(fileLocalFullName);
				bundlesToDownloadList.Insert(0, currentBundleToDownload);
				SetState(ABState.BUNDLES_DOWNLOAD_FILE_HASH_ERROR);
				OnWrongHashForDownloadedBundle(currentBundleToDownload);
				currentBundleToDownload = null;
			}
			else
			{
				bool CheckBundleOK = true;
				if (checkAssetBundleVersionAndBuildTargetOnDownload)
				{
					CheckBundleOK = CheckAssetBundleVersionAndBuild(fileLocalFullName);
				}

				if (!CheckBundleOK)
				{
					abUtils.DeleteFile(fileLocalFullName);
					bundlesToDownloadList.Insert(0, currentBundleToDownload);
					SetState(ABState.BUNDLES_DOWNLOAD_FILE_BUILD_OR_VERSION_ERROR);
					OnWrongVersionOrBuildTargetForDownloadedBundle(currentBundleToDownload);
					currentBundleToDownload = null;
				}
				else
                {
					// The location is persisted before the next file starts. That way a bundle
					// that was already verified is not downloaded again after a restart.
					currentBundleToDownload.elementAsset.loc = AssetBundleLocation.DOWNLOADED;
					SaveAssetBundlesRMS();

					// The next download is started from inside the previous download's done
					// callback, so the whole queue runs as a chain of coroutines.
					StartDownloadBundleFromList();
				}
			}
		}
		/// <summary>
		/// The current bundle is not requeued here. currentDownloadFileData is still set on
		/// network, response-code and force-stop errors, so Retry restarts the same file directly.
		/// </summary>
		public void BundleDownloadErrorCallback(string fileName, int responseCode, string errorMessage)
        {
			OnCommunicationError(DownloadType.ASSET_BUNDLE, responseCode, errorMessage);
		}
		/// <summary>
		/// Loading the file is the check: a null result or an exception counts as a wrong version
		/// or build target. The bundle is unloaded with its objects right away.
		/// </summary>
		public bool CheckAssetBundleVersionAndBuild(string bundleFullName)
        {
			bool bResult = true;
			AssetBundle bundle = null;
			try
			{
				bundle = AssetBundle.LoadFromFile(bundleFullName);
				if (bundle != null)
				{
					bundle.Unload(true);
				}
				else
				{
					bResult = false;
				}
			}
			catch (Exception exp)
			{
				bResult = false;
				DebugLog("AssetBundlesManager:CheckAssetBundleVersionAndBuild(" + bundleFullName + ") -> ERROR:" + exp);
			}

			return bResult;
		}

		private void ClearRMS()
		{
			if (abRMS != null)
			{
				UnloadAllBundles();
				abRMS = null;
			}
		}

		public void UnloadAllBundles()
		{
			if (abRMS != null)
			{
				abRMS.UnloadAllLoadedAssetBundles();
			}
		}

		public void UnloadAllBundlesFromGroup(AssetBundlesGroupsTypes groupType)
        {
			if (abRMS != null)
			{
				AssetBundlesListElement element = abRMS.FindListElement(groupType);
				if (element != null)
				{
					abRMS.UnloadAllLoadedAssetBundles(element);
				}
			}
		}

		/// <summary>
		/// arrExceptions must be non-null, since its Count is read first. Names are matched
		/// exactly.
		/// </summary>
		public void UnloadAllBundlesFromGroupExceptAList(AssetBundlesGroupsTypes groupType, List<string> arrExceptions)
		{
			int exceptLength = arrExceptions.Count;

			if (abRMS != null && abRMS.resources != null && abRMS.resources.Count > 0)
			{
				AssetBundlesListElement element = abRMS.FindListElement(groupType);
				if ((element == null) || (element.assets == null))
					return;
				for (int i = 0; i < element.assets.Count; i++)
				{
					AssetBundlesListElementAsset elementAsset = element.assets[i];

					if (exceptLength > 0)
					{
						string elementAssetName = elementAsset.name;
						int exceptIndex = arrExceptions.FindIndex(x => x.Equals(elementAssetName));
						if (exceptIndex >= 0)
							continue;
					}

					if (elementAsset != null)
					{
						elementAsset.UnloadAssetBundle();
					}
				}
			}
		}

		/// <summary>
		/// Unloads only the first bundle with this name across all groups, then stops.
		/// </summary>
		public void UnloadAllBundlesFromGroup(string assetBundleName)
		{
			if (abRMS != null && abRMS.resources != null && abRMS.resources.Count > 0 && !string.IsNullOrEmpty(assetBundleName))
			{
				for (int i = 0; i < abRMS.resources.Count; i++)
				{
					AssetBundlesListElementAsset element = abRMS.resources[i].FindListElementAsset(assetBundleName);
					if (element != null)
					{
						element.UnloadAssetBundle();
						break;
					}
				}
			}
		}

		/// <summary>
		/// The first name match wins. For groups with dependencies, the whole group is loaded. The
		/// element is returned even if loading failed, so assetBundle may still be null.
		/// </summary>
		protected AssetBundlesListElementAsset GetAssetBundleElement(string assetBundleName, bool bLoad = true)
		{
			for (int resIndex = 0; resIndex < abRMS.resources.Count; ++resIndex)
			{
                if (abRMS.resources[resIndex].assets != null)
                {
                    for (int abIndex = 0; abIndex < abRMS.resources[resIndex].assets.Count; ++abIndex)
                    {
                        if (abRMS.resources[resIndex].assets[abIndex].name == assetBundleName)
                        {
                            if (bLoad && (abRMS.resources[resIndex].assets[abIndex].assetBundle == null))
                            {
                                // Load all assetbundles from group
                                if (abSpecificData.IsGroupWithDependencies(abRMS.resources[resIndex].type))
                                {
                                    LoadAllAssetBundleFromGroup(abRMS.resources[resIndex].type);
                                }
                                // Load assetbundle
                                else
                                {
                                    abRMS.resources[resIndex].assets[abIndex].LoadAssetBundle(currentTarget, abRMS.resources[resIndex].type, abSettings);
                                }
                            }

                            return abRMS.resources[resIndex].assets[abIndex];
                        }
                    }
                }
			}

			return null;
		}
		/// <summary>
		/// Same lookup as GetAssetBundleElement. The result is yielded last so RunAndGet can read
		/// it.
		/// </summary>
		private IEnumerator GetAssetBundleElementAsync(string assetBundleName, bool bLoad = true)
		{
			AssetBundlesListElementAsset result = null;

			bool bFoulded = false;
			for (int resIndex = 0; resIndex < abRMS.resources.Count && !bFoulded; ++resIndex)
			{
				if (abRMS.resources[resIndex].assets != null)
				{
					for (int abIndex = 0; abIndex < abRMS.resources[resIndex].assets.Count && !bFoulded; ++abIndex)
					{
						if (abRMS.resources[resIndex].assets[abIndex].name == assetBundleName)
						{
							if (bLoad && (abRMS.resources[resIndex].assets[abIndex].assetBundle == null))
							{
								// Load all assetbundles from group
								if (abSpecificData.IsGroupWithDependencies(abRMS.resources[resIndex].type))
								{
									yield return LoadAllAssetBundleFromGroupAsync(abRMS.resources[resIndex].type);
								}
								// Load assetbundle
								else
								{
									yield return abRMS.resources[resIndex].assets[abIndex].LoadAssetBundleAsync(currentTarget, abRMS.resources[resIndex].type, abSettings);
								}
							}
							result = abRMS.resources[resIndex].assets[abIndex];
							bFoulded = true;
						}
					}
				}
			}

			yield return result;
		}

		public AssetBundle GetAssetBundle(string assetBundleName)
        {
			AssetBundlesListElementAsset element = GetAssetBundleElement(assetBundleName);

			if (element != null)
            {
				return element.assetBundle;
            }

			return null;
		}

		public IEnumerator GetAssetBundleAsync(string assetBundleName)
		{
			AssetBundle bundleResult = null;
			AssetBundlesListElementAsset element = null;

			yield return RunAndGet<AssetBundlesListElementAsset>(GetAssetBundleElementAsync(assetBundleName), output =>
			{
				element = output;
			});

			if (element != null)
			{
				bundleResult = element.assetBundle;
			}

			yield return bundleResult;
		}

		/// <summary>
		/// Groups with dependencies load only if every asset is available. Other groups load each
		/// unloaded bundle without that check. A missing group returns true, and element.assets
		/// must be non-null.
		/// </summary>
		public bool LoadAllAssetBundleFromGroup(AssetBundlesGroupsTypes groupType)
		{
			bool bAllOK = true;
			AssetBundlesListElement element = abRMS.FindListElement(groupType);
			if (element != null)
			{
				if(abSpecificData.IsGroupWithDependencies(groupType))
				{
					for (int assetIndex = 0; assetIndex < element.assets.Count; ++assetIndex)
					{
						if (!element.assets[assetIndex].IsAvailable())
						{
							bAllOK = false;
							break;
						}
					}
				}

				if (bAllOK)
				{
					for (int assetIndex = 0; assetIndex < element.assets.Count; ++assetIndex)
					{
						if (element.assets[assetIndex].assetBundle == null)
						{
							element.assets[assetIndex].LoadAssetBundle(currentTarget, element.type, abSettings);
						}
					}
				}
			}

			return bAllOK;
		}

		/// <summary>
		/// The last value yielded is the result, for RunAndGet.
		/// </summary>
		public IEnumerator LoadAllAssetBundleFromGroupAsync(AssetBundlesGroupsTypes groupType)
		{
			bool allOK = true;
			AssetBundlesListElement element = abRMS.FindListElement(groupType);
			if (element != null)
			{
				if (abSpecificData.IsGroupWithDependencies(groupType))
				{
					for (int assetIndex = 0; assetIndex < element.assets.Count; ++assetIndex)
					{
						if (!element.assets[assetIndex].IsAvailable())
						{
							allOK = false;
							break;
						}
					}
				}

				if (allOK)
				{
					for (int assetIndex = 0; assetIndex < element.assets.Count; ++assetIndex)
					{
						if (element.assets[assetIndex].assetBundle == null)
						{
							yield return element.assets[assetIndex].LoadAssetBundleAsync(currentTarget, element.type, abSettings);
						}
					}
				}
			}

			yield return allOK;
		}

		/// <summary>
		/// Returns an asset only when the bundle is already loaded. It does not load it.
		/// </summary>
		public T LoadAsset<T>(string assetName, AssetBundlesListElementAsset assetBundleElement) where T : UnityEngine.Object
		{
			if ((assetBundleElement != null) && (assetBundleElement.assetBundle != null))
            {
				GetAssetBundleElement(assetBundleElement.name);
				T assetObj = assetBundleElement.assetBundle.LoadAsset<T>(assetName);
				return assetObj;
            }

			return null;
        }

		public IEnumerator LoadAssetAsync<T>(string assetName, AssetBundlesListElementAsset assetBundleElement) where T : UnityEngine.Object
		{
			T resultObject = null;

			if (assetBundleElement != null && assetBundleElement.assetBundle != null)
			{
				yield return GetAssetBundleElementAsync(assetBundleElement.name);

				AssetBundleRequest loadedAsset = assetBundleElement.assetBundle.LoadAssetAsync<T>(assetName);
				yield return loadedAsset;

				if (loadedAsset.asset != null)
				{
					resultObject = loadedAsset.asset as T;
				}
			}

			yield return resultObject;
		}

		/// <summary>
		/// This overload loads the bundle on demand before loading the asset.
		/// </summary>
		public T LoadAsset<T>(string assetName, string assetBundleName) where T : UnityEngine.Object
        {
            return LoadAsset<T>(assetName, GetAssetBundleElement(assetBundleName));
        }

		public IEnumerator LoadAssetAsync<T>(string assetName, string assetBundleName) where T : UnityEngine.Object
		{
			T resultObject = null;

			AssetBundlesListElementAsset element = null;

			yield return RunAndGet<AssetBundlesListElementAsset>(GetAssetBundleElementAsync(assetBundleName), output =>
			{
				element = output;
			});

			if (element != null)
			{
				yield return RunAndGet<T>(LoadAssetAsync<T>(assetName, element), output =>
				{
					resultObject = output;
				});
			}

			yield return resultObject;
		}


		/// <summary>
		/// Only bundles of the group that are already loaded are searched. The first non-null asset
		/// wins.
		/// </summary>
		public T LoadAsset<T>(string assetName, AssetBundlesGroupsTypes groupType) where T : UnityEngine.Object
        {
			AssetBundlesListElement element = abRMS.FindListElement(groupType);
			if ((element != null) && (element.assets != null))
			{
				T assetObj;

				for (int assetIndex = 0; assetIndex < element.assets.Count; ++assetIndex)
				{
					assetObj = LoadAsset<T>(assetName, element.assets[assetIndex]);
					if (assetObj != null)
					{
						return assetObj;
					}
				}
			}
			return null;
		}

		public IEnumerator LoadAssetAsync<T>(string assetName, AssetBundlesGroupsTypes groupType) where T : UnityEngine.Object
		{
			T resultObject = null;

			AssetBundlesListElement pAssetBundlesListElement = abRMS.FindListElement(groupType);
			if ((pAssetBundlesListElement != null) && (pAssetBundlesListElement.assets != null))
			{
				for (int assetIndex = 0; assetIndex < pAssetBundlesListElement.assets.Count; ++assetIndex)
				{
					yield return RunAndGet<T>(LoadAssetAsync<T>(assetName, pAssetBundlesListElement.assets[assetIndex]), output =>
					{
						resultObject = output;
					});

					if (resultObject != null)
					{
						break;
					}
				}
			}

			yield return resultObject;
		}

		/// <summary>
		/// Matches by substring, so "Menu" also matches "MainMenu.unity". Returns an empty string
		/// when no scene matches, while GetScenePathAsync yields null.
		/// </summary>
		public string GetScenePath(string sceneName, string assetBundleName)
        {
			string[] bundleScenes = null;
			AssetBundle bundle = AssetBundlesManager.Instance.GetAssetBundle(assetBundleName);
			if (bundle != null)
			{
				bundleScenes = bundle.GetAllScenePaths();
			}

			string selectedScenePath = string.Empty;
			if (bundleScenes != null)
            {
				for (int i = 0; i < bundleScenes.Length; ++i)
				{
					if (bundleScenes[i].Contains(sceneName + ".unity"))
					{
						selectedScenePath = bundleScenes[i];
						break;
					}
				}
			}

			return selectedScenePath;
		}

		public IEnumerator GetScenePathAsync(string sceneName, string assetBundleName)
		{
			string selectedScenePath = null;
			string[] scenePath = null;
			{
				AssetBundle bundle = null;

				yield return RunAndGet<AssetBundle>(AssetBundlesManager.Instance.GetAssetBundleAsync(assetBundleName), output =>
				{
					bundle = output;
				});

				if (bundle != null)
				{
					scenePath = bundle.GetAllScenePaths();
				}
			}

			if (scenePath != null)
			{
				for (int i = 0; i < scenePath.Length; ++i)
				{
					if (scenePath[i].Contains(sceneName + ".unity"))
					{
						selectedScenePath = scenePath[i];
						break;
					}
				}
			}

			yield return selectedScenePath;
		}

		/// <summary>
		/// true means the load was requested, not that the scene has loaded.
		/// </summary>
		public bool LoadScene(string scenePath, LoadSceneMode loadSceneMode = LoadSceneMode.Single)
		{
			bool result = false;

			if (!string.IsNullOrEmpty(scenePath))
			{
				SceneManager.LoadScene(scenePath, loadSceneMode);

				result = true;
			}

			return result;
		}

		public AsyncOperation LoadSceneAsync(string scenePath, LoadSceneMode loadSceneMode = LoadSceneMode.Single)
		{
			AsyncOperation result = null;
			if (!string.IsNullOrEmpty(scenePath))
			{
				result = SceneManager.LoadSceneAsync(scenePath, loadSceneMode);
				// The scene will not activate until the caller sets allowSceneActivation to true.
				// Returns null for an empty path.
				result.allowSceneActivation = false;
			}

			return result;
		}
	}
}
