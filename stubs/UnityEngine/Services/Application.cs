// Stands in for UnityEngine.Application (and its enums RuntimePlatform, SystemLanguage, NetworkReachability).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, Unknown = 42
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string s_persistentDataPath;

        /// <summary>
        /// The folder the game saves into: the environment variable GAME_DATA_PATH if set, else a folder under the
        /// user's local application data; created on first use. No trailing separator, as in Unity.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    if (string.IsNullOrEmpty(path))
                    {
                        string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                        path = Path.Combine(string.IsNullOrEmpty(root) ? Path.GetTempPath() : root, "ParkBuilder");
                    }
                    SetPersistentDataPath(path);
                }
                return s_persistentDataPath;
            }
        }

        /// <summary>Stand-in only (Unity has no setter): points persistentDataPath at another folder, e.g. for a test; created now.</summary>
        public static void SetPersistentDataPath(string path)
        {
            path = Path.GetFullPath(path).TrimEnd('/', '\\');
            Directory.CreateDirectory(path);
            s_persistentDataPath = path;
        }

        static string s_streamingAssetsPath;

        /// <summary>
        /// The read-only folder of files shipped with the build: the environment variable GAME_STREAMING_ASSETS if set,
        /// else StreamingAssets beside the program. No trailing separator, as in Unity.
        /// </summary>
        public static string streamingAssetsPath
        {
            get
            {
                if (s_streamingAssetsPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("GAME_STREAMING_ASSETS");
                    if (string.IsNullOrEmpty(path))
                        path = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
                    SetStreamingAssetsPath(path);
                }
                return s_streamingAssetsPath;
            }
        }

        /// <summary>Stand-in only (Unity has no setter): points streamingAssetsPath at another folder, e.g. for a test.</summary>
        public static void SetStreamingAssetsPath(string path)
        {
            s_streamingAssetsPath = Path.GetFullPath(path).TrimEnd('/', '\\');
        }

        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying { get { return true; } }
        /// <summary>The bundle version; settable here (stand-in) so a test can act as an updated app.</summary>
        public static string version = "1.0";
        /// <summary>Settable here (stand-in) so a test can pick the device language.</summary>
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        /// <summary>Settable here (stand-in) so a test can take the device offline.</summary>
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate = -1;

        /// <summary>Stand-in only: every URL passed to OpenURL, in order; nothing is opened.</summary>
        public static readonly List<string> openedUrls = new List<string>();

        public static void OpenURL(string url) { openedUrls.Add(url); }

        /// <summary>There is no advertising identifier here: calls back at once with an empty id and tracking off, and reports the request taken.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            if (delegateMethod != null) delegateMethod(string.Empty, false, string.Empty);
            return true;
        }
    }
}
