using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace PELDENOR.AssetBundles
{
	/// <summary>
	/// File, hash and network helpers of the bundle manager and lists.
	/// </summary>
	public class AssetBundlesUtils
	{
		/// <summary>
		/// The response code reported when there is no network at all (-1 is a request that failed).
		/// </summary>
		const int NO_INTERNET_ERROR_CODE = -2;

		public void CreateDirectory(string path)
		{
			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);
		}

		/// <summary>
		/// Deletes the folder with all it holds; with bOnlyContent the empty folder stays. A missing
		/// folder is left alone.
		/// </summary>
		public void DeleteDirectory(string path, bool bOnlyContent)
		{
			if (!Directory.Exists(path))
				return;

			if (!bOnlyContent)
			{
				Directory.Delete(path, true);
				return;
			}
			foreach (string file in Directory.GetFiles(path))
				File.Delete(file);
			foreach (string directory in Directory.GetDirectories(path))
				Directory.Delete(directory, true);
		}

		public void DeleteFile(string fileName)
		{
			if (File.Exists(fileName))
				File.Delete(fileName);
		}

		/// <summary>
		/// Free bytes on the disk that holds persistentDataPath.
		/// </summary>
		public ulong GetAvailableSpace()
		{
			return (ulong)new DriveInfo(Application.persistentDataPath).AvailableFreeSpace;
		}

		/// <summary>
		/// Lowercase hex MD5 of the file's bytes (the list's hash of a bundle); empty for a missing file.
		/// </summary>
		public string GetFileMD5(string fileName)
		{
			if (!File.Exists(fileName))
				return string.Empty;

			using (FileStream stream = File.OpenRead(fileName))
				return ToHex(MD5.HashData(stream));
		}

		public string GetStringMD5(string text)
		{
			return ToHex(MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty)));
		}

		static string ToHex(byte[] hash)
		{
			return Convert.ToHexString(hash).ToLowerInvariant();
		}

		public bool InternetReachability()
		{
			return Application.internetReachability != NetworkReachability.NotReachable;
		}

		public bool InternetReachabilityViaMobileData()
		{
			return Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		}

		public int NoInternetReachabilityErrorCode()
		{
			return NO_INTERNET_ERROR_CODE;
		}

		public bool IsResponseCodeOK(long responseCode)
		{
			return (responseCode >= 200) && (responseCode < 300);
		}

		/// <summary>
		/// Replaces location/fileName with the text. Encryption is not available here: with bEncrypt
		/// an error is logged and the text is saved as it is, as LoadStringFromFile reads it.
		/// </summary>
		public void SaveStringToFile(bool bEncrypt, string location, string fileName, string text)
		{
			if (bEncrypt)
				Debug.LogError("AssetBundlesUtils: encryption is not available, " + fileName + " is saved unencrypted");
			File.WriteAllText(Path.Combine(location, fileName), text);
		}

		/// <summary>
		/// The file's text, or empty when there is none. bEmbedded: the file ships with the app, so a
		/// missing one is worth a warning (a missing record only means a first start).
		/// </summary>
		public string LoadStringFromFile(string location, string fileName, bool bEmbedded)
		{
			string fullName = Path.Combine(location, fileName);
			if (File.Exists(fullName))
				return File.ReadAllText(fullName);

			if (bEmbedded)
				Debug.LogWarning("AssetBundlesUtils: no " + fullName);
			return string.Empty;
		}

		/// <summary>
		/// Lists are not encrypted here (enableEncryption off), so the text comes back as it is; an
		/// encrypted list would then fail to parse and the manager reports a parsing error.
		/// </summary>
		public string StringDecrypt(string text)
		{
			return text;
		}
	}
}
