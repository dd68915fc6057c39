#pragma warning disable 0219,0414
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

namespace PELDENOR.AssetBundles
{
    /// <summary>
    /// A new element starts with an empty asset list, the group it was given and the default hash
    /// until UpdateAssetsHash runs.
    /// </summary>
    [System.Serializable]
    //The name and all versions of a single asset bundle/group could be located on server or on locals right away
    public class AssetBundlesListElement
    {
        //The list of assets this Asset Bundle is packing
        public List<AssetBundlesListElementAsset> assets;
        //The group this Asset Bundle is packing
        public AssetBundlesGroupsTypes type = AssetBundlesGroupsTypes.UNASSIGNED;
        //Remember the hash of the list of assets
        public string assets_hash = DEFAULT_ASSETS_HASH();
        //The Address with all the Asset Bundle Assets inside for referencing in editor/code tests
        public string address = string.Empty;
        
        //This class does not know stuff like the version.
        //You recieve the version from the outer class that does have the version info
        public AssetBundlesListElement(AssetBundlesGroupsTypes eType)
        {
            type = eType;
            assets = new List<AssetBundlesListElementAsset>();
            assets_hash = DEFAULT_ASSETS_HASH();
            address = string.Empty;
            assets.Clear();
        }            

        /// <summary>
        /// "0" marks a list whose hash was never computed or whose asset list is null, so it never
        /// equals a computed MD5 string.
        /// </summary>
        public static string DEFAULT_ASSETS_HASH() { return "0"; }

        public AssetBundlesListElementAsset FindListElementAsset(string listElementAssetName)
        {
            AssetBundlesListElementAsset listElementAsset = null;
            if (assets != null)
            {
                // Returns the first asset with a matching name, or null when none matches or the
                // list is null.
                listElementAsset = assets.Find(x => x.name == listElementAssetName);
            }

            return listElementAsset;
        }

        // To update the hash call this function after every bunch of changes
        // Call it only at a postbuild step or at the end of a build and packing step
        // Only save an Asset Bundle List to file after updating the hash.
        public void UpdateAssetsHash(AssetBundlesUtils assetBundlesUtils)
        {
            // It does require an extra class for this to be serialized because you cannot serialize an already serialized class it seems
            // Just serialize only the assets
            if (assets != null)
            {
                // Wrapping the list lets JsonUtility serialize it, since it cannot take a bare
                // List as the root object.
                var hashData = new AssetBundlesListElementHashData { assets = assets };
                string hashDataJson = JsonUtility.ToJson(hashData);
                // The hash covers every serialized field of every asset in list order, so
                // reordering assets changes the hash even with identical content.
                assets_hash = assetBundlesUtils.GetStringMD5(hashDataJson);
            }
            else
                assets_hash = DEFAULT_ASSETS_HASH();
        }




        /// <summary>
        /// Holds only the assets, so type, address and the old hash never feed into the new hash.
        /// </summary>
        [System.Serializable]
        private class AssetBundlesListElementHashData
        {
            public List<AssetBundlesListElementAsset> assets;
        }
    }
}
