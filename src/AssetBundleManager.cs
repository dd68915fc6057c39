using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Keeps the DLC asset bundles in a cache under persistentDataPath: DownloadManifest fetches the
/// server's manifest and the bundles it names that are not cached yet, LoadCachedData opens the
/// cached bundles, and LoadAsset finds an asset in them.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
	/// <summary>
	/// The manifest lists one bundle file name a line; the bundles sit beside it on the server.
	/// </summary>
	public string manifestUrl;
	public string cacheFolderName = "bundles";
	public string manifestFileName = "manifest.txt";

	List<AssetBundle> m_bundleList = new List<AssetBundle>();

	static AssetBundleManager ms_instance;
	public static AssetBundleManager Instance { get { return ms_instance; } }

	public string CacheFolder
	{
		get { return Path.Combine(Application.persistentDataPath, cacheFolderName); }
	}

	void Awake()
	{
		if (ms_instance == null)
		{
			ms_instance = this;
		}
		else if (ms_instance != this)
		{
			Destroy(this);
		}
	}

	void OnDestroy()
	{
		if (ms_instance == this)
		{
			ms_instance = null;
		}
	}

	/// <summary>
	/// A bundle is fetched only when no file of its name is cached, so a changed bundle needs a new
	/// name. On a network error the cache stays as it was and the cached manifest is kept.
	/// </summary>
	public IEnumerator DownloadManifest()
	{
		if (string.IsNullOrEmpty(manifestUrl))
		{
			yield break;
		}
		UnityWebRequest request = UnityWebRequest.Get(manifestUrl);
		yield return request.SendWebRequest();
		if (request.isNetworkError || request.isHttpError)
		{
			Debug.LogWarning("AssetBundleManager: manifest " + manifestUrl + " failed: " + request.error);
			yield break;
		}

		string manifest = request.downloadHandler.text;
		Directory.CreateDirectory(CacheFolder);
		string baseUrl = manifestUrl.Substring(0, manifestUrl.LastIndexOf('/') + 1);
		foreach (string bundleName in GetBundleNames(manifest))
		{
			string path = Path.Combine(CacheFolder, bundleName);
			if (File.Exists(path))
			{
				continue;
			}
			UnityWebRequest bundleRequest = UnityWebRequest.Get(baseUrl + bundleName);
			yield return bundleRequest.SendWebRequest();
			if (bundleRequest.isNetworkError || bundleRequest.isHttpError)
			{
				Debug.LogWarning("AssetBundleManager: bundle " + bundleName + " failed: " + bundleRequest.error);
				yield break;
			}
			File.WriteAllBytes(path, bundleRequest.downloadHandler.data);
		}
		// Written last, so a manifest is cached only with all its bundles.
		File.WriteAllText(Path.Combine(CacheFolder, manifestFileName), manifest);
	}

	/// <summary>
	/// Opens the bundles of the cached manifest that are not open yet; onProgress, if set, gets the
	/// share done after each one.
	/// </summary>
	public IEnumerator LoadCachedData(Action<float> onProgress)
	{
		string manifestPath = Path.Combine(CacheFolder, manifestFileName);
		if (!File.Exists(manifestPath))
		{
			yield break;
		}
		List<string> bundleNames = GetBundleNames(File.ReadAllText(manifestPath));
		m_bundleList.RemoveAll(x => x == null);
		for (int i = 0; i < bundleNames.Count; i++)
		{
			string path = Path.Combine(CacheFolder, bundleNames[i]);
			if (File.Exists(path) && m_bundleList.Find(x => x.name == bundleNames[i]) == null)
			{
				AssetBundleCreateRequest bundleRequest = AssetBundle.LoadFromFileAsync(path);
				yield return bundleRequest;
				if (bundleRequest.assetBundle != null)
				{
					m_bundleList.Add(bundleRequest.assetBundle);
				}
			}
			if (onProgress != null)
			{
				onProgress((float)(i + 1) / bundleNames.Count);
			}
		}
	}

	/// <summary>
	/// The first open bundle holding the asset wins; null when none does.
	/// </summary>
	public T LoadAsset<T>(string assetName) where T : UnityEngine.Object
	{
		foreach (AssetBundle bundle in m_bundleList)
		{
			T asset = bundle != null ? bundle.LoadAsset<T>(assetName) : null;
			if (asset != null)
			{
				return asset;
			}
		}
		return null;
	}

	static List<string> GetBundleNames(string manifest)
	{
		List<string> bundleNames = new List<string>();
		foreach (string line in manifest.Split('\n'))
		{
			string bundleName = line.Trim();
			if (bundleName.Length > 0)
			{
				bundleNames.Add(bundleName);
			}
		}
		return bundleNames;
	}
}
