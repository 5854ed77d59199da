/*
 * Loads Unity asset bundles from the streaming-assets location for the current platform, caches
 * the opened bundles by name and hands the loaded assets to callbacks. LoadBundlesData reads a
 * JSON manifest for the platform into BundleDatas, then passes it to CheckBundles with the check
 * skipped. LoadResource and LoadResources each start a coroutine. It looks in the cache, opens a
 * bundle that isn't there from a file on iOS and macOS or through WWW elsewhere, then loads one
 * asset or all assets of a type. Both coroutines share the static Bundles cache.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class SWBundleData
{
    public uint Crc;
    public string Url;
    public string Name;
}

public class SWBundleManager
{
    /// <summary>
    /// Suffixes tried in order when loading a single asset; the empty first entry means the bare
    /// name is tried before any extension.
    /// </summary>
    public static readonly List<string> Extensions = new List<string>
    {
        string.Empty,
        ".asset",
        ".bytes",
        ".prefab",
        ".png",
        ".jpg"
    };

    /// <summary>
    /// A non-empty value replaces the runtime platform name as the folder returned by Platform.
    /// </summary>
    public static string EditorReplace = string.Empty;

    /// <summary>
    /// Keyed by the requested name with its last extension removed, so "menu.prefab" and "menu"
    /// share one entry.
    /// </summary>
    private static readonly Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();
    private static SWBundleData[] _bundlesData;
    private static Dictionary<string, SWBundleData> _bundleDatas;

    /// <summary>
    /// LoadAsset forwards to this when it is set; otherwise the callback gets null.
    /// </summary>
    public static ToolsLib.Bundles.IBundleHelper EditorWrapper;

    public static Dictionary<string, SWBundleData> BundleDatas
    {
        get
        {
            return _bundleDatas;
        }
    }

    public static string Platform
    {
        get
        {
            // IPhonePlayer maps to "iOS"; other platform names such as "Android" pass through
            // unchanged.
            return EditorReplace.Length > 0 ? EditorReplace : Application.platform.ToString().Replace("IPhonePlayer", "iOS");
        }
    }

    private static string AntiCache
    {
        get
        {
            // Gives a query suffix such as "?12345" from a random int in 0 to int.MaxValue - 1.
            return "?" + Random.Range(0, int.MaxValue);
        }
    }

    /// <summary>
    /// Builds the location of name under streaming assets and returns names that already contain
    /// "://" unchanged. With platform true the Platform folder sits between root and name, so on
    /// Android "ui" gives the jar URL ending in "!/assets/Android/ui".
    /// </summary>
    public static string LocalAssetPath(string name, bool platform = true)
    {
        if (name.Contains("://"))
        {
            return name;
        }

        string path = ("file://" + Application.streamingAssetsPath.Replace(":", string.Empty) + "/");
        if (Application.platform == RuntimePlatform.Android)
        {
            path = "jar:file://" + Application.dataPath + "!/assets";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // iOS and macOS get plain paths with no scheme, as File.Exists and LoadFromFile need
            // for those platforms.
            path = Application.dataPath + "/Raw";
        }
        else if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            path = Application.streamingAssetsPath.Replace(":", string.Empty) + "/";
        }

        if (platform)
        {
            path = Path.Combine(path, Platform);
        }

        return Path.Combine(path, name);
    }

    /// <summary>
    /// Cuts at the last dot: "ui/menu.prefab" gives "ui/menu", and a name with no dot comes back
    /// unchanged.
    /// </summary>
    private static string ExtractName(string nm)
    {
        int index = nm.LastIndexOf(".", System.StringComparison.Ordinal);
        if (index < 0)
        {
            return nm;
        }
        return nm.Substring(0, index);
    }

    private static void LoadAsset<T>(string url, UnityAction<T> callback) where T : Object
    {
        if (EditorWrapper != null)
        {
            EditorWrapper.LoadAsset(url, callback);
        }
        else
        {
            callback.Invoke(null);
        }
    }

    /// <summary>
    /// Returns at once; callback runs when the coroutine finishes. With unload true the bundle is
    /// unloaded after the callback, and the objects it already loaded are kept.
    /// </summary>
    public static void LoadResource<T>(string name, bool unload, UnityAction<T> callback) where T : Object
    {
        UnityTools.Tools.MonoTools.Coroutine(LoadBundleCorotine(name, unload, callback));
    }

    public static void LoadResources<T>(string name, bool unload, UnityAction<T[]> callback) where T : Object
    {
        UnityTools.Tools.MonoTools.Coroutine(LoadBundlesCorotine(name, unload, callback));
    }

    /// <summary>
    /// Reads "&lt;Platform&gt;.json" from the streaming-assets root, without the platform
    /// subfolder, and fills BundleDatas from it.
    /// </summary>
    public static IEnumerator LoadBundlesData(UnityAction<bool> resulCallback)
    {
        string path = LocalAssetPath(Platform + ".json", false);
        string assetsData = string.Empty;
        if (Application.platform == RuntimePlatform.IPhonePlayer
               || Application.platform == RuntimePlatform.OSXPlayer)
        {
            // On iOS and macOS a missing file leaves assetsData empty, and that empty text goes on
            // to Deserialize.
            if (File.Exists(path))
            {
                assetsData = File.ReadAllText(path);
            }
        }
        else
        {
            WWW www = new WWW(path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error loading assets file: " + www.error);
                // On a load error the coroutine stops and resulCallback gets false.
                resulCallback(false);
                yield break;
            }
            assetsData = www.text;
        }

        // Replaced on each call before parsing; Add throws if two entries share a Name.
        _bundleDatas = new Dictionary<string, SWBundleData>();

        SWBundleData[] bundles = (SWBundleData[])JsonReader.Deserialize(assetsData, typeof(SWBundleData[]));
        if (bundles == null)
        {
            resulCallback(false);
            yield break;
        }

        foreach (SWBundleData d in bundles)
        {
            _bundleDatas.Add(d.Name, d);
        }

        // skipCheck is true, so CheckBundles reports true without opening any bundle.
        yield return CheckBundles(bundles, true, resulCallback);
    }

    /// <summary>
    /// The full name locates the file, but the cache key drops the extension: "menu.prefab" opens
    /// "&lt;Platform&gt;/menu.prefab" and is cached as "menu".
    /// </summary>
    private static IEnumerator LoadBundleCorotine<T>(string name, bool unload, UnityAction<T> callback)
    where T : Object
    {
        string path = LocalAssetPath(name);
        string bundleName = ExtractName(name);
        AssetBundle assetBundle = null;
        if (Bundles.ContainsKey(bundleName))
        {
            assetBundle = Bundles[bundleName];
        }
        // Unity's == also treats an unloaded or destroyed bundle as null, so a stale cache entry
        // is reopened. A WWW error ends the coroutine without calling callback, while a missing
        // file on iOS or macOS leads to callback(null).
        if (assetBundle == null)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer
               || Application.platform == RuntimePlatform.OSXPlayer)
            {
                if (File.Exists(path))
                {
                    assetBundle = AssetBundle.LoadFromFile(path);
                }
            }
            else
            {
                WWW www = new WWW(path);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("Error loading asset bundle: " + www.error);
                    yield break;
                }
                assetBundle = www.assetBundle;
            }
        }

        Object loadedAsset = null;
        if (assetBundle != null)
        {
            // A bundle opened again after an unload replaces the one cached before.
            Bundles[bundleName] = assetBundle;
            // For "menu" the names tried are "menu", "menu.asset", "menu.bytes" and so on; the
            // first non-null result wins.
            foreach (string ext in Extensions)
            {
                loadedAsset = assetBundle.LoadAsset(name + ext, typeof(T));
                if (loadedAsset != null)
                {
                    break;
                }
            }
        }
        callback.Invoke((T)loadedAsset);
        if (unload && assetBundle != null)
        {
            // Unload(false) keeps the asset already handed to callback usable.
            assetBundle.Unload(false);
        }
    }

    /// <summary>
    /// Works the same as LoadBundleCorotine but loads every asset of type T; callback gets null if
    /// no bundle could be opened.
    /// </summary>
    private static IEnumerator LoadBundlesCorotine<T>(string name, bool unload, UnityAction<T[]> callback) where T : Object
    {
        string path = LocalAssetPath(name);
        string bundleName = ExtractName(name);
        AssetBundle assetBundle = null;
        if (Bundles.ContainsKey(bundleName))
        {
            assetBundle = Bundles[bundleName];
        }

        // The UnityEngine.Object bool conversion is false for both null and destroyed bundles.
        if (!assetBundle)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.OSXPlayer)
            {
                if (File.Exists(path))
                {
                    assetBundle = AssetBundle.LoadFromFile(path);
                }
            }
            else
            {
                WWW www = new WWW(path);
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("Error loading asset bundle: " + www.error);
                    yield break;
                }
                assetBundle = www.assetBundle;
            }
        }

        T[] loadedAssets = null;
        if (assetBundle != null)
        {
            // A bundle opened again after an unload replaces the one cached before.
            Bundles[bundleName] = assetBundle;
            loadedAssets = assetBundle.LoadAllAssets<T>();
        }
        callback.Invoke(loadedAssets);
        if (unload && assetBundle != null)
        {
            assetBundle.Unload(false);
        }
    }

    /// <summary>
    /// With skipCheck false, opens each listed bundle one after another and records a failure per
    /// Url. Bundles that open are released with Unload(true), and progress fires once per bundle.
    /// The result is true only if none failed; an empty list gives true, and a duplicate Url makes
    /// Add throw.
    /// </summary>
    private static IEnumerator CheckBundles(SWBundleData[] bundles, bool skipCheck, UnityAction<bool> resultCallback, UnityAction progress = null)
    {
        if (skipCheck)
        {
            if (resultCallback != null)
            {
                resultCallback(true);
            }
            yield break;
        }
        Debug.Log("Check bundles data");
        _bundlesData = bundles;
        Dictionary<string, bool> requests = new Dictionary<string, bool>();
        foreach (SWBundleData bundleData in _bundlesData)
        {
            requests.Add(bundleData.Url, false);
            // Yielding the nested enumerator runs Load to completion before the next bundle
            // starts.
            yield return Load(bundleData.Url, bundleData.Crc,
            (url, ab) =>
            {
                if (ab == null)
                {
                    requests[url] = true;
                }
                else
                {
                    ab.Unload(true);
                }
                if (progress != null)
                {
                    progress();
                }
            });
        }
        if (resultCallback != null)
        {
            resultCallback(requests.All(r => !r.Value));
        }
    }

    /// <summary>
    /// Takes the text after the last '/' of url as the file name, so "a/b/ui.bundle" gives
    /// "ui.bundle", then opens that file from the platform folder. A WWW error or a missing file
    /// ends with callback(url, null).
    /// </summary>
    private static IEnumerator Load(string url, uint crc, UnityAction<string, AssetBundle> callback)
    {
        string name = url.Substring(url.LastIndexOf('/') + 1);
        string path = LocalAssetPath(name);
        AssetBundle assetBundle = null;

        if (Application.platform == RuntimePlatform.IPhonePlayer
               || Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (File.Exists(path))
            {
                assetBundle = AssetBundle.LoadFromFile(path);
            }
        }
        else
        {
            WWW www = new WWW(path);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error loading asset bundle: " + www.error);
                callback(url, null);
                yield break;
            }
            assetBundle = www.assetBundle;
        }

        callback(url, assetBundle);
    }
}
