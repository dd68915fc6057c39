#pragma warning disable 0219,0414
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// The loaded bundle is NonSerialized, so only the description of the bundle reaches JSON and
    /// the hash.
    /// </summary>
    [System.Serializable]
    //The name and all versions of a single asset bundle/group could be located on server or on locals right away
    public class AssetBundlesListElementAsset
    {
        //The name of this list item
        public string name = string.Empty;
        //The hash of its entire content, not the raw data. Included is the meta files for alibi, dependency, instructions.
        public string hash = string.Empty;
        //The hash of its raw data written to disk. Will be needed to check the raw bytes on file before it can be trusted enough to package them into an Asset Bundle.
        public string data_hash = string.Empty;
        //How big is it
        public ulong size = 0;
        //What does it depend on. Stores name including bundle. Depencency within the same bundle is not refered.
        public List<string> dep = null;
        //The location of this Asset Bundle
        public AssetBundleLocation loc = AssetBundleLocation.UNASSIGNED;
        //This is the actually Asset Bundle after its been loaded
        [NonSerialized]
        public AssetBundle assetBundle = null;


        //This class does not know stuff like the version.
        //You recieve the version from the outer class that does have the version info
        public AssetBundlesListElementAsset(AssetBundlesListElementAsset pAssetBundlesListElementAsset)
        {
            // This shares the source's dep list and loaded bundle instead of copying them, so both
            // objects then point at the same ones.
            CopyFrom(pAssetBundlesListElementAsset);
        }        
            
        public AssetBundlesListElementAsset()
        {
        }            

        public AssetBundlesListElementAsset(string sName, ulong nSize, string sHash, string sDataHash, AssetBundleLocation elocation)
        {
            name = sName;
            size = nSize;
            hash = sHash;
            data_hash = sDataHash;
            // Clear is a no-op on a new list, and this leaves dep as an empty list rather than
            // null.
            dep = new List<string>();
            dep.Clear();
            loc = elocation;
            assetBundle = null;
        }

        public void CopyFrom(AssetBundlesListElementAsset pAssetBundlesListElementAsset)
        {
            name = pAssetBundlesListElementAsset.name;
            size = pAssetBundlesListElementAsset.size;
            hash = pAssetBundlesListElementAsset.hash;
            data_hash = pAssetBundlesListElementAsset.data_hash;
            dep = pAssetBundlesListElementAsset.dep;
            loc = pAssetBundlesListElementAsset.loc;
            // Any bundle this object already holds is unloaded before the source's is taken, so a
            // bundle that is not shared is not leaked. If both already point at the same bundle,
            // this unloads it and the copy ends up holding a released reference.
            UnloadAssetBundle();
            assetBundle = pAssetBundlesListElementAsset.assetBundle;
        }

        public void UnloadAssetBundle()
        {
            if (assetBundle != null)
            {
                // The shared settings flag decides whether objects already loaded from the bundle
                // are destroyed too.
                assetBundle.Unload(AssetBundlesSettingsAbstract.onUnloadUnloadAllLoadedObjects);
                assetBundle = null;
            }
        }

        public bool IsDownloaded()
        {
            // Both current and older downloads count, and both resolve to the folder of the
            // current version.
            return (loc == AssetBundleLocation.DOWNLOADED) || (loc == AssetBundleLocation.DOWNLOADED_OLD);
        }

        public bool IsAvailable()
        {
            return IsDownloaded() || (loc == AssetBundleLocation.EMBEDDED);
        }

        string GetAssetBundleFullName(AssetBundlesTarget currentTarget, AssetBundlesGroupsTypes groupType, AssetBundlesSettings abSettings)
        {
            string assetBundleFullName = string.Empty;
            // An empty name means the bundle is already loaded or its location is neither
            // downloaded nor embedded. Callers unload first, so only the location check matters
            // for them.
            if (assetBundle == null)
            {
                if (IsDownloaded())
                    assetBundleFullName = Path.Combine(abSettings.rmsGroupVersionLocation(abSettings.currentVersion(), groupType), name);
                else if (loc == AssetBundleLocation.EMBEDDED)
                    assetBundleFullName = Path.Combine(abSettings.groupPlatformEmbeddedLocation(currentTarget, groupType), name);
            }
            return assetBundleFullName;

        }

        public void LoadAssetBundle(AssetBundlesTarget currentTarget, AssetBundlesGroupsTypes groupType, AssetBundlesSettings abSettings)
        {
            // Unloading first keeps the old bundle from staying loaded, because Unity refuses to
            // load the same bundle file twice.
            UnloadAssetBundle();

            string assetBundleFullName = GetAssetBundleFullName(currentTarget, groupType, abSettings);
            // If there is no path, the bundle stays null and nothing is loaded.
            if (!string.IsNullOrEmpty(assetBundleFullName))
            {
                assetBundle = AssetBundle.LoadFromFile(assetBundleFullName);
            }
        }

        //This Asset Bundle Coroutine will load the right local Asset Bundle in memory for you if you have set the right location and have version set up
        public IEnumerator LoadAssetBundleAsync(AssetBundlesTarget currentTarget, AssetBundlesGroupsTypes groupType, AssetBundlesSettings abSettings)
        {
            UnloadAssetBundle();

            string assetBundleFullName = GetAssetBundleFullName(currentTarget, groupType, abSettings);
            if (!string.IsNullOrEmpty(assetBundleFullName))            
            {
                AssetBundleCreateRequest assetBundleRequest = AssetBundle.LoadFromFileAsync(assetBundleFullName);
                // This waits until the background load finishes. The result is null if the file
                // could not be loaded.
                yield return assetBundleRequest;

                assetBundle = assetBundleRequest.assetBundle;                
            }
            // The extra frame gives callers the same one-frame wait even when there was no path to
            // load.
            yield return null;
        }
    }
}
