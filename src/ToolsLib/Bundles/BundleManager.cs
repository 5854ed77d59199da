/*
 * Loads a JSON list of asset bundle entries, indexes it by Name, and, in a player or in the editor
 * with EditorReplace set, test-loads every listed bundle before reporting success. LoadResource,
 * LoadResources and LoadBundle run as coroutines through MonoTools.Coroutine. Each first tries the
 * bundle in the platform folder under streaming assets, then falls back to an absolute URL or
 * BaseUrl. In the editor with EditorReplace empty, loads go through EditorWrapper instead of
 * bundles. All state is static, so outside that editor case the list must be loaded by
 * LoadBundlesData before LoadResource, LoadResources or BundleExist are used.
 */
using System.Collections.Generic;
using ToolsLib.Tools;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using System.Collections;
using System.Linq;
using Random = UnityEngine.Random;

namespace ToolsLib.Bundles
{

    /// <summary>
    /// One entry of the bundle list JSON: Name is the lookup key, Url is a relative path or an
    /// absolute URL, and Crc is passed to every download of that bundle.
    /// </summary>
    [System.Serializable]
    public class BundleData
    {
        public uint Crc;
        public string Url;
        public string Name;
    }

    public  class BundleManager
    {
#pragma warning disable 169
        /// <summary>
        /// Array form of the last loaded list, set by CheckBundles; LoadResourceCorotine and
        /// LoadResourcesCorotine search it for the entry to download.
        /// </summary>
        static BundleData[] _bundlesData;
        /// <summary>
        /// Suffixes LoadBundleCorotine tries in order on the asset name; the empty string comes
        /// first, so an exact name wins.
        /// </summary>
        public static readonly List<string> Extensions = new List<string> { string.Empty,".asset", ".bytes", ".prefab", ".png", ".jpg" };

        /// <summary>
        /// Remote prefix joined to relative list and bundle paths in the fallback downloads.
        /// </summary>
        public static string BaseUrl = "";
        /// <summary>
        /// Platform folder name to use in the editor; when empty, editor loads bypass bundles and
        /// go through EditorWrapper, and CheckBundles skips its checks.
        /// </summary>
        public static string EditorReplace = "";
        public static IBundleHelper EditorWrapper;
        /// <summary>
        /// Entries keyed by Name; null until the first successful list download, and replaced only
        /// after a success, so a failed reload keeps the previous map.
        /// </summary>
        static Dictionary<string, BundleData> _bundleDatas;

        /// <summary>
        /// Bundles kept loaded by LoadBundleCorotine, keyed by name with its last extension
        /// removed.
        /// </summary>
        static readonly Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Requires a prior successful LoadBundlesData, since before that _bundleDatas is null.
        /// </summary>
        public static bool BundleExist(string name)
        {
            return _bundleDatas.ContainsKey(name);
        }

        /// <summary>
        /// Folder name for the current platform: in the editor, EditorReplace, or Android when that
        /// is empty; in a player, the RuntimePlatform name with IPhonePlayer renamed iOS.
        /// </summary>
        public static string Platform
        {
            get
            {
                var platform = EditorReplace.Length == 0 ? "Android" : EditorReplace;
                if (!Application.isEditor)
                    platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
                return platform;
            }
        }

        /// <summary>
        /// Random query string such as ?12345, appended so each request URL differs.
        /// </summary>
        static string AntiCache
        {
            get { return "?" + Random.Range(0, int.MaxValue); }
        }

        /// <summary>
        /// Editor load by path; without EditorWrapper the callback gets null.
        /// </summary>
        static void LoadAsset<T>(string url, UnityAction<T> callback) where T : Object
        {
            if (EditorWrapper != null)
                EditorWrapper.LoadAsset<T>(url, callback);
            else
                callback(null);
        }

        public static Dictionary<string, BundleData> BundleDatas
        {
            get { return _bundleDatas; }
        }

        /// <summary>
        /// Posts the form with the given headers to the list URL: a URL containing :// is used as
        /// given, else BaseUrl + url + ext, so "bundles" and ".json" give BaseUrl + "bundles.json".
        /// On a download error it reports false and keeps the current map; otherwise it rebuilds
        /// the map and hands off to CheckBundles, which makes the final report.
        /// </summary>
        public static IEnumerator LoadBundlesData(string url, string ext, UnityAction<bool> resulCallback, Dictionary<string, string> headers, UnityAction progress = null)
        {

            var form = new WWWForm();
            // The headers getter returns a new copy, so the headers go into one copy that is sent.
            var formHeaders = form.headers;
            foreach (var header in headers)
                formHeaders.Add(header.Key, header.Value);

            var www = new WWW(url.Contains("://") ? url : BaseUrl + url + ext, form.data, formHeaders);
       
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                resulCallback(false);
                yield break;
            }

            _bundleDatas = new Dictionary<string, BundleData>();
            // Expects a JSON array of BundleData objects; a repeated Name makes the Add below
            // throw.
            var dataset = (BundleData[])JsonFx.Json.JsonReader.Deserialize(www.text, typeof(BundleData[]));
            foreach (var data in dataset)
            {
                _bundleDatas.Add(data.Name, data);
            }

            // The list only counts as loaded once every entry passes CheckBundles.
            yield return CheckBundles(dataset, resulCallback, progress);
        }

        /// <summary>
        /// Same as the overload above, but a GET without headers and with AntiCache appended to
        /// either URL form.
        /// </summary>
        public static IEnumerator LoadBundlesData(string url, string ext, UnityAction<bool> resulCallback, UnityAction progress = null)
        {

            var www = new WWW(url.Contains("://") ? url + AntiCache : BaseUrl + url + ext + AntiCache);
       
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                resulCallback(false);
                yield break;
            }

            

            _bundleDatas = new Dictionary<string, BundleData>();
            var dataset = (BundleData[])JsonFx.Json.JsonReader.Deserialize(www.text, typeof(BundleData[]));
            foreach (var data in dataset)
            {
                _bundleDatas.Add(data.Name, data);
            }
            yield return CheckBundles(dataset, resulCallback, progress);
        }

        /// <summary>
        /// Loads one asset by its list Name and delivers it to callback when the coroutine
        /// finishes; editorPath and editorExt only matter in the editor without EditorReplace.
        /// </summary>
        public static void LoadResource<T>(string name, UnityAction<T> callback, string editorPath = "",string editorExt="") where T : Object
        {
            MonoTools.Coroutine(LoadResourceCorotine<T>(name, callback, editorPath, editorExt));

        }

        /// <summary>
        /// Loads every asset of type T from the bundle listed under name.
        /// </summary>
        public static void LoadResources<T>(string name, UnityAction<T[]> callback, string editorPath = "", string editorExt = "") where T : Object
        {
            MonoTools.Coroutine(LoadResourcesCorotine<T>(name,callback, editorPath, editorExt));

        }
        /// <summary>
        /// Loads a bundle by its file path rather than by list entry, and keeps it in Bundles; crc
        /// is passed to the download.
        /// </summary>
        public static void LoadBundle<T>(string name, uint crc, UnityAction<T> callback, string editorPath, string editorExt = "") where T : Object
        {
            MonoTools.Coroutine(LoadBundleCorotine<T>(name, crc, callback, editorPath, editorExt));
        }



        /// <summary>
        /// Finds the list entry for name and downloads its bundle, first from the local platform
        /// folder, then from bdata.Url or BaseUrl, and passes the asset called name, cast to T.
        /// name must be a key of _bundleDatas, and when no array entry matches, the callback is
        /// never called.
        /// </summary>
        static IEnumerator LoadResourceCorotine<T>(string name, UnityAction<T> callback, string editorPath = "", string extension = "") where T : Object
        {
            var platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");


            if (Application.isEditor)
            {
                if (string.IsNullOrEmpty(EditorReplace))
                {
                    // Editor path load: editorPath "Art/", name "hero" and ".prefab" give
                    // "Art/hero.prefab".
                    LoadAsset<T>(editorPath.TrimEnd('/') + "/" + name + extension, callback);
                    yield break;
                }

                platform = EditorReplace;
            }

            // Picks the first array entry whose Url has a last path segment equal to the named
            // entry's Url; an entry with Url ".../ui" matches a named entry whose Url is "ui".
            var bdata =
                _bundlesData.Select(bundleData => new { bundleData, bname = bundleData.Url.Substring(bundleData.Url.LastIndexOf('/') + 1) })
            .Where(a => a.bname == _bundleDatas[name].Url)
            .Select(a => a.bundleData)
            .FirstOrDefault();
            if (bdata != null)
            {
                // A file URL with three slashes, so a drive letter stays part of the path.
                string prefix = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";

                // Mobile players read streaming assets from inside the APK on Android and from the
                // Raw folder of the app data on iOS; other mobile platforms keep the file prefix.
                if (Application.isMobilePlatform)
                {
                    if (Application.platform == RuntimePlatform.Android)
                        prefix = "jar:file://" + Application.dataPath + "!/assets/";
                    else
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        prefix = Application.dataPath + "/Raw/";
                }
      


                // Version 0 with the entry's Crc; with platform iOS and Url "ui" this requests
                // prefix + "iOS/ui".
                WWW www = WWW.LoadFromCacheOrDownload(prefix + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);
              
                yield return www;
              
                if (!string.IsNullOrEmpty(www.error))
                {
                    
                    www.Dispose();
                    // Fallback download: an absolute entry Url as given, else BaseUrl + "/" +
                    // platform + "/" + Url.
                    www = WWW.LoadFromCacheOrDownload(bdata.Url.Contains("://") ? bdata.Url : BaseUrl + "/" + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        callback(null);
                       
                    }
                    else
                    {
                        // The asset inside the bundle carries the same name as the list key; a
                        // wrong T makes this cast throw.
                        callback((T)www.assetBundle.LoadAsset(name));


                    }
                }
                else
                {
                    callback((T)www.assetBundle.LoadAsset(name));
                   
                }
                // Unload(false) frees the bundle but keeps the asset already handed to the
                // callback.
                if (www.assetBundle != null)
                    www.assetBundle.Unload(false);
                www.Dispose();
            }


        }

        /// <summary>
        /// Same lookup and download as LoadResourceCorotine, but returns every asset of type T in
        /// the bundle.
        /// </summary>
        static IEnumerator LoadResourcesCorotine<T>(string name, UnityAction<T[]> callback, string editorPath = "", string extension = "") where T : Object
        {
            var platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");


            if (Application.isEditor)
            {
                if (EditorReplace.Length == 0)
                {
                    if (EditorWrapper != null)
                    {
                        // Editor path under Assets with outer slashes stripped: editorPath
                        // "/Art/UI/", name "icons" and ".png" give "Assets/Art/UI/icons.png".
                        var path = "Assets/" + editorPath.TrimEnd('/').TrimStart('/') + "/" + name + extension;
                        var res = EditorWrapper.LoadAllAssetsAtPath(path);
                        // OfType keeps only assets of type T, so the array may be empty.
                        callback(res.OfType<T>().ToArray());
                        yield break;
                    }
                    Debug.LogError("EditorReplace.Length>0 but EditorWrapper not assigned");
                    yield break;
                }
                platform = EditorReplace;
            }

           
            var bdata =
                _bundlesData.Select(bundleData => new { bundleData, bname = bundleData.Url.Substring(bundleData.Url.LastIndexOf('/') + 1) })
                .Where(a => a.bname == _bundleDatas[name].Url)
                .Select(a => a.bundleData)
                .FirstOrDefault();
          


            if (bdata != null)
            {
                string prefix = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";

                if (Application.isMobilePlatform)
                {
                    if (Application.platform == RuntimePlatform.Android)
                        prefix = "jar:file://" + Application.dataPath + "!/assets/";
                    else
                        if (Application.platform == RuntimePlatform.IPhonePlayer)
                        prefix = Application.dataPath + "/Raw/";
                }


                WWW www = WWW.LoadFromCacheOrDownload(prefix + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);

                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                {

                    www.Dispose();
                    www = WWW.LoadFromCacheOrDownload(bdata.Url.Contains("://") ? bdata.Url : BaseUrl + "/" + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);
                    yield return www;
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        callback(null);
                     
                    }
                    else
                    {
                        callback(www.assetBundle.LoadAllAssets<T>());


                    }
                }
                else
                {
                    callback(www.assetBundle.LoadAllAssets<T>());

                }
                if (www.assetBundle != null)
                    www.assetBundle.Unload(false);
                www.Dispose();
      
            }


        }

        /// <summary>
        /// Here name is the bundle file path under the platform folder. Any bundle already held
        /// under the same extensionless name is unloaded first. The new bundle is kept in Bundles,
        /// and the first asset matching name plus one of Extensions goes to callback. If the bundle
        /// fails to load or holds no such asset, callback is never called.
        /// </summary>
        static IEnumerator LoadBundleCorotine<T>(string name, uint crc, UnityAction<T> callback, string editorPath, string editorExt = "") where T : Object
        {
            var platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
            if (Application.isEditor)
            {
                if (string.IsNullOrEmpty(EditorReplace))
                {
                    // No separator is added, so editorPath must end with one, as in "Art/" +
                    // "hero" + ".prefab".
                    LoadAsset<T>(editorPath + name + editorExt, callback);
                    yield break;
                }
                platform = EditorReplace;
            }

            string prefix = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";

            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                    prefix = "jar:file://" + Application.dataPath + "!/assets/";
                else
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    prefix = Application.dataPath + "/Raw/";
            }
            AssetBundle bundle;
            var nameUrl = prefix + platform + "/" + name;
            var bundleName = ExtractName(name);
            // Unload(false) frees the old bundle while keeping assets already taken from it, so at
            // most one bundle per name stays in Bundles.
            if (Bundles.ContainsKey(bundleName))
            {
                if (Bundles[bundleName] != null)
                {
                    Bundles[bundleName].Unload(false);

                }
                Bundles.Remove(bundleName);
            }

            // AntiCache is appended to the local URL as well as the remote one.
            WWW www = WWW.LoadFromCacheOrDownload(nameUrl + AntiCache, 0, crc);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                // Fallback URL: an absolute name as given, else BaseUrl + platform + "/" + name,
                // with no separator added after BaseUrl.
                nameUrl = name.Contains("://") ? name : BaseUrl + platform +"/"+ name;
                // Checked again because another LoadBundle coroutine for the same name may have
                // stored a bundle while this one waited.
                if (Bundles.ContainsKey(bundleName))
                {
                    if (Bundles[bundleName] != null)
                    {
                    Bundles[bundleName].Unload(false);

                    }

                    Bundles.Remove(bundleName);
                }

                www.Dispose();
                www = WWW.LoadFromCacheOrDownload(nameUrl + AntiCache, 0, crc);
                yield return www;
                bundle = www.assetBundle;
            }
            else
            {
                bundle = www.assetBundle;
            }
            www.Dispose();

            // A failed second download leaves bundle null and ends without a callback.
            if (bundle == null)
                yield break;
            // The bundle stays loaded here; the next LoadBundle of the same name unloads it.
            if (!Bundles.ContainsKey(bundleName))
            {
                Bundles.Add(bundleName, bundle);
            }
            else
            {
                Bundles[bundleName] = bundle;
            }

            foreach (var extension in Extensions)
            {
                // Tries name, then name.asset, name.bytes and so on; the first hit is cast to T.
                var asset = bundle.LoadAsset(name + extension);
                if (asset != null)
                {


                    callback((T)asset);
                    yield break;
                }
            }
        }
        
        /// <summary>
        /// Drops the text from the last dot: "ui/menu.prefab" gives "ui/menu", "a.b.c" gives "a.b",
        /// and a name without a dot is returned unchanged.
        /// </summary>
        static string ExtractName(string nm)
        {
            var ind = nm.LastIndexOf(".", System.StringComparison.Ordinal);
            return ind < 0 ? nm : nm.Substring(0, ind);
        }


        /// <summary>
        /// Stores the array, then loads each listed bundle one after another and counts it as
        /// failed when Load returns null. resulCallback gets true only if none failed, and an empty
        /// list also gives true. In the editor without EditorReplace it reports true at once
        /// without loading anything.
        /// </summary>
        static IEnumerator CheckBundles(BundleData[] bundles, UnityAction<bool> resulCallback, UnityAction progress = null)
        {
            _bundlesData = bundles;
            if (EditorReplace.Length == 0 && Application.isEditor)
            {
                resulCallback(true);
                yield break;
            }


            var requests = new Dictionary<string, bool>();
            foreach (var bundleData in _bundlesData)
            {
                // A repeated Url makes this Add throw.
                requests.Add(bundleData.Url, false);

                yield return Load(bundleData.Url, bundleData.Crc, (url, ab) =>
                {
                    if (ab == null)
                    {
                        // true marks a failure for this Url.
                        requests[url] = true;
                    }
                    else
                    {
                        // The bundle is only checked, not kept; Unload(true) also frees any assets
                        // loaded from it.
                        ab.Unload(true);
                    }
                    // progress fires once per listed bundle, whether it loaded or not.
                    if (progress != null) progress();
                });
            }

            resulCallback(requests.All(r => !r.Value));
        }

        /// <summary>
        /// Loads one bundle by the file name at the end of url, first from the platform folder of
        /// streaming assets. On an error or a null bundle it retries from url if that is absolute,
        /// else from BaseUrl + "/" + platform + "/" + name. The callback gets the original url and
        /// the bundle or null; afterwards the bundle is unloaded and the request disposed.
        /// </summary>
        static IEnumerator Load(string url, uint crc, UnityAction<string, AssetBundle> callback)
        {

            // url "packs/ui" gives name "ui"; a url without a slash is used whole.
            var name = url.Substring(url.LastIndexOf('/') + 1);
            var platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
            if (Application.isEditor)
            {
                // Same editor default as the Platform property.
                platform = EditorReplace.Length > 0 ? EditorReplace : "Android";
            }
            string prefix = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/" + platform + "/";

            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                    prefix = "jar:file://" + Application.dataPath + "!/assets/" + platform + "/";
                else
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    prefix = Application.dataPath + "/Raw/" + platform + "/";
            }
            // Checked after the mobile cases; on WebGL streamingAssetsPath is used as given,
            // without the file scheme.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                prefix = Application.streamingAssetsPath + "/" + platform + "/";


            WWW www = WWW.LoadFromCacheOrDownload(prefix + name,0, crc);
            yield return www;

            if (!string.IsNullOrEmpty(www.error) || (www.assetBundle == null))
            {
                // TrimEnd lets BaseUrl end with or without a slash and still yields a single slash
                // before the platform.
                var finalUrl = url.Contains("://") ? url : BaseUrl.TrimEnd('/') + "/" + platform + "/" + name;

                www.Dispose();
                www = WWW.LoadFromCacheOrDownload(finalUrl,0, crc);
                yield return www;

                if (!string.IsNullOrEmpty(www.error))
                    callback(url,null);
                else
                {
                    callback(url, www.assetBundle);
                }
            }
            else
            {
                callback(url, www.assetBundle);
            }

            if (www.assetBundle != null)
                www.assetBundle.Unload(false);
            www.Dispose();
      
        }

        /// <summary>
        /// Base location of this platform's bundle folder: on desktop, the streaming assets file
        /// URL plus EditorReplace with no trailing slash; on Android and iOS, the fixed Android/
        /// and iOS/ folders with one.
        /// </summary>
        public static string GetAssetsFilePath()
        {
            string prefix = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/" + EditorReplace;
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                    prefix = "jar:file://" + Application.dataPath + "!/assets/Android/";
                else
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    prefix = Application.dataPath + "/Raw/iOS/";
            }
            return prefix;
        }

        /// <summary>
        /// Root of streaming assets for reading files, chosen by the running platform directly
        /// rather than by isMobilePlatform.
        /// </summary>
        public static string GetAssetsListPath()
        {
            if (Application.platform == RuntimePlatform.Android) return "jar:file://" + Application.dataPath + "!/assets/";
            if (Application.platform == RuntimePlatform.IPhonePlayer) return Application.dataPath + "/Raw/";
            return "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";

        }

    }
}
