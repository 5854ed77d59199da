/*
 * Loads Unity asset bundles by first trying the app's bundled streaming-assets folder for the
 * current platform and then a remote BaseUrl, with an editor mode that loads loose assets through
 * an injected IBundleHelper. A JSON bundle list is parsed into a name map and an array through
 * SetBundlesData or LoadBundlesData, and CheckBundles then test-loads every listed bundle before
 * reporting success. The resource loaders look entries up in that list, so one of those list
 * loaders must finish before LoadResource or LoadResources is called. LoadBundle works from a name
 * and CRC alone and keeps the loaded bundle in a static cache until the same name is loaded again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityTools.Tools;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace UnityTools.Bundles
{
    /// <summary>
    /// Editor-side loader used when EditorReplace is empty in the editor, so assets are read from
    /// project paths instead of from built bundles.
    /// </summary>
    public interface IBundleHelper
    {
        /// <summary>
        /// Called by LoadResourcesCorotine with a project path that starts with "Assets/"; the
        /// result is filtered to the requested type.
        /// </summary>
        IEnumerable<Object> LoadAllAssetsAtPath(string path);
        /// <summary>
        /// Called with the path built by the single-asset loaders; the callback receives the loaded
        /// asset.
        /// </summary>
        void LoadAsset<T>(string name, UnityAction<T> callback) where T : Object;
    }

    public class BundleManager
    {
        /// <summary>
        /// Array from the last parsed bundle list, assigned in CheckBundles; the resource loaders
        /// search it for the entry whose file name matches a requested name's Url, so it is null
        /// until a list load has reached CheckBundles.
        /// </summary>
        private static BundleData[] _bundlesData;
        /// <summary>
        /// Suffixes LoadBundleCorotine tries in order; the empty first entry means the exact name
        /// is tried before any extension.
        /// </summary>
        public static readonly List<string> Extensions = new List<string> { string.Empty, ".asset", ".bytes", ".prefab", ".png", ".jpg" };
        /// <summary>
        /// Prefix for relative remote URLs; LoadBundleCorotine and LoadBundlesData append to it
        /// without inserting a slash, while the other loaders insert one.
        /// </summary>
        public static string BaseUrl = "";
        /// <summary>
        /// In the editor, an empty value means assets come from EditorWrapper; a non-empty value is
        /// used as the platform folder name so real bundles are loaded.
        /// </summary>
        public static string EditorReplace = "";
        public static IBundleHelper EditorWrapper;
        /// <summary>
        /// Maps each entry's Name to its BundleData; it is rebuilt on every list load and is null
        /// before the first one, so BundleExist and BundleDatas depend on a prior load.
        /// </summary>
        private static Dictionary<string, BundleData> _bundleDatas;
        /// <summary>
        /// Bundles kept loaded by LoadBundle, keyed by the bundle name without its extension, so a
        /// later load of the same name can release the old one first.
        /// </summary>
        private static readonly Dictionary<string, AssetBundle> Bundles = new Dictionary<string, AssetBundle>();

        /// <summary>
        /// 判断asset是否存在
        /// </summary>
        public static bool BundleExist(string name)
        {
            return _bundleDatas.ContainsKey(name);
        }

        /// <summary>
        /// 返回asset的名字和crc
        /// </summary>
        public static Dictionary<string, BundleData> BundleDatas
        {
            get
            {
                return _bundleDatas;
            }
        }

        #region Load

        /// <summary>
        /// 平台Platform名字
        /// </summary>
        public static string Platform
        {
            get
            {
                // In the editor the platform defaults to "Android" unless EditorReplace names
                // another folder.
                var platform = EditorReplace.Length == 0 ? "Android" : EditorReplace;
                // Outside the editor the runtime platform name is used, with the iPhone player
                // renamed to match an "iOS" folder.
                if (!Application.isEditor) platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
                return platform;
            }
        }

        /// <summary>
        /// 异步加载AUTO
        /// </summary>
        public static void LoadResource<T>(string name, UnityAction<T> callback, string editorPath = "", string editorExt = "") where T : Object
        {
            // Starts the coroutine through MonoTools and returns at once; the result arrives only
            // through the callback.
            MonoTools.Coroutine(LoadResourceCorotine(name, callback, editorPath, editorExt));
        }

        /// <summary>
        /// 异步加载AUTO
        /// </summary>
        public static void LoadResources<T>(string name, UnityAction<T[]> callback, string editorPath = "", string editorExt = "") where T : Object
        {
            MonoTools.Coroutine(LoadResourcesCorotine(name, callback, editorPath, editorExt));
        }

        /// <summary>
        /// 单文件版
        /// </summary>
        public static void LoadBundle<T>(string name, uint crc, UnityAction<T> callback, string editorPath, string editorExt = "") where T : Object
        {
            MonoTools.Coroutine(LoadBundleCorotine(name, crc, callback, editorPath, editorExt));
        }

        private static string AntiCache
        {
            get
            {
                // A "?" plus a random number makes each request URL distinct, so an earlier
                // response for the same address is not reused.
                return string.Concat("?", UnityEngine.Random.Range(0, int.MaxValue));
            }
        }

        private static void LoadAsset<T>(string url, UnityAction<T> callback) where T : Object
        {
            if (EditorWrapper != null)
            {
                EditorWrapper.LoadAsset(url, callback);
            }
            else
            {
                // Without an editor helper the caller still gets a callback, but with null.
                callback(null);
            }
        }

        /// <summary>
        /// 从文件直接设置
        /// </summary>
        public static IEnumerator SetBundlesData(string text, UnityAction<bool> resulCallback)
        {
            // The map is replaced before parsing, so a duplicate Name in the text makes Add throw
            // and leaves the map partly filled.
            _bundleDatas = new Dictionary<string, BundleData>();
            var bundles = (BundleData[])JsonFx.Json.JsonReader.Deserialize(text, typeof(BundleData[]));
            foreach (var data in bundles)
            {
                _bundleDatas.Add(data.Name, data);
            }

            // The bundle check runs even for a list supplied directly, so the callback reports
            // whether every listed bundle could be loaded.
            yield return CheckBundles(bundles, resulCallback);
        }

        /// <summary>
        /// 开始加载服务器列表
        /// </summary>
        public static IEnumerator LoadBundlesData(string url, string ext, UnityAction<bool> resulCallback, Dictionary<string, string> headers, UnityAction progress = null)
        {
            var form = new WWWForm();
            // The headers getter returns a new copy, so the headers go into one copy that is sent.
            var formHeaders = form.headers;
            foreach (var kv in headers)
            {
                formHeaders.Add(kv.Key, kv.Value);
            }

            // A URL that already has a scheme is used as given; otherwise BaseUrl, the relative
            // URL and the extension are joined directly.
            var www = new WWW(url.Contains("://") ? url : BaseUrl + url + ext, form.data, formHeaders);
            yield return www;
            // On a download error the existing maps are left untouched and only false is reported.
            if (!string.IsNullOrEmpty(www.error))
            {
                resulCallback(false);
                yield break;
            }

            _bundleDatas = new Dictionary<string, BundleData>();
            var bundles = (BundleData[])JsonFx.Json.JsonReader.Deserialize(www.text, typeof(BundleData[]));
            foreach (var data in bundles)
            {
                _bundleDatas.Add(data.Name, data);
            }
            yield return CheckBundles(bundles, resulCallback, progress);
        }

        /// <summary>
        /// 开始加载服务器列表
        /// </summary>
        public static IEnumerator LoadBundlesData(string url, string ext, UnityAction<bool> resulCallback, UnityAction progress = null)
        {
            // Unlike the header overload, this one appends the random query to both absolute and
            // relative URLs.
            var www = new WWW(url.Contains("://") ? url + AntiCache : BaseUrl + url + ext + AntiCache);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                resulCallback(false);
                yield break;
            }

            _bundleDatas = new Dictionary<string, BundleData>();
            var bundles = (BundleData[])JsonFx.Json.JsonReader.Deserialize(www.text, typeof(BundleData[]));
            foreach (var data in bundles)
            {
                _bundleDatas.Add(data.Name, data);
            }

            yield return CheckBundles(bundles, resulCallback, progress);
        }

        private static IEnumerator LoadResourceCorotine<T>(string name, UnityAction<T> callback, string editorPath = "", string extension = "") where T : Object
        {
            var platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
            if (Application.isEditor)
            {
                // With no EditorReplace, the editor never reads bundles here; it loads the asset
                // from editorPath through the helper.
                if (string.IsNullOrEmpty(EditorReplace))
                {
                    // For example, editorPath "Art/", name "hero" and extension ".prefab" give
                    // "Art/hero.prefab"; the trailing slash is trimmed so it is not doubled.
                    LoadAsset(editorPath.TrimEnd('/') + '/' + name + extension, callback);
                    yield break;
                }
                else platform = EditorReplace;
            }
            // Finds the list entry whose Url ends in the file name recorded for this resource; for
            // example a Url "remote/Android/ui" yields "ui", which must equal
            // _bundleDatas[name].Url. An unknown name throws from the dictionary lookup.
            var bdata = _bundlesData.Select(bundleData => new { bundleData, bname = bundleData.Url.Substring(bundleData.Url.LastIndexOf('/') + 1) }).Where(a => a.bname == _bundleDatas[name].Url).Select(a => a.bundleData).FirstOrDefault();
            // When no list entry matches, the coroutine ends without ever invoking the callback.
            if (bdata == null)
            {
                yield break;
            }

            string STREAMING_ASSETS_PATH = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    // On Android the streaming assets sit inside the APK, so they are read through
                    // a jar URL into its assets folder.
                    STREAMING_ASSETS_PATH = "jar:file://" + Application.dataPath + "!/assets/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    STREAMING_ASSETS_PATH = Application.dataPath + "/Raw/";
                }
            }

            // The local copy is tried first, using version 0 and the list entry's CRC for the
            // cache check.
            var www = WWW.LoadFromCacheOrDownload(STREAMING_ASSETS_PATH + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                // Falls back to the list entry's Url if it is absolute, otherwise to BaseUrl plus
                // the platform folder and the recorded file name.
                www = WWW.LoadFromCacheOrDownload(bdata.Url.Contains("://") ? bdata.Url : BaseUrl + "/" + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);

                yield return www;
                // A failed remote load gives the callback null instead of an asset.
                callback(!string.IsNullOrEmpty(www.error) ? null : www.assetBundle.LoadAsset(name) as T);
            }
            else
            {
                callback(www.assetBundle.LoadAsset(name) as T);
            }

            // Unloading with false frees the bundle but keeps the asset already passed to the
            // callback alive.
            if (www.assetBundle != null)
            {
                www.assetBundle.Unload(false);
            }

            www.Dispose();
        }

        private static IEnumerator LoadResourcesCorotine<T>(string name, UnityAction<T[]> callback, string editorPath = "", string extension = "") where T : Object
        {
            string platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
            if (Application.isEditor)
            {
                if (EditorReplace.Length == 0)
                {
                    if (EditorWrapper != null)
                    {
                        // For example, editorPath "/Art/UI/", name "icons" and extension ".png"
                        // give "Assets/Art/UI/icons.png".
                        var path = ("Assets/" + editorPath.TrimEnd('/').TrimStart('/') + "/" + name + extension);
                        var objs = EditorWrapper.LoadAllAssetsAtPath(path);
                        // Only assets of type T are passed on, so other objects at the same path
                        // are dropped.
                        callback(objs.OfType<T>().ToArray());
                        yield break;
                    }
                    else
                    {
                        Debug.LogError("EditorReplace.Length>0 but EditorWrapper not assigned");
                        yield break;
                    }
                }
                else platform = EditorReplace;
            }
            var bdata = _bundlesData.Select(bundleData => new { bundleData, bname = bundleData.Url.Substring(bundleData.Url.LastIndexOf('/') + 1) }).Where(a => a.bname == _bundleDatas[name].Url).Select(a => a.bundleData).FirstOrDefault();
            if (bdata == null)
            {
                yield break;
            }

            string STREAMING_ASSETS_PATH = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    STREAMING_ASSETS_PATH = "jar:file://" + Application.dataPath + "!/assets/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    STREAMING_ASSETS_PATH = Application.dataPath + "/Raw/";
                }
            }

            var www = WWW.LoadFromCacheOrDownload(STREAMING_ASSETS_PATH + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                www = WWW.LoadFromCacheOrDownload(bdata.Url.Contains("://") ? bdata.Url : BaseUrl + "/" + platform + "/" + _bundleDatas[name].Url, 0, bdata.Crc);

                yield return www;
                // A failed remote load yields a null array rather than an empty one.
                callback(!string.IsNullOrEmpty(www.error) ? null : www.assetBundle.LoadAllAssets<T>());
            }
            else
            {
                callback(www.assetBundle.LoadAllAssets<T>());
            }

            if (www.assetBundle != null)
            {
                www.assetBundle.Unload(false);
            }
            www.Dispose();
        }

        private static IEnumerator LoadBundleCorotine<T>(string name, uint crc, UnityAction<T> callback, string editorPath, string editorExt = "") where T : Object
        {
            Debug.Log("LoadBundleCorotine " + name);
            var platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
            if (Application.isEditor)
            {
                if (string.IsNullOrEmpty(EditorReplace))
                {
                    // No separator is inserted here, so editorPath has to end with one.
                    LoadAsset(editorPath + name + editorExt, callback);
                    yield break;
                }
                else platform = EditorReplace;
            }

            string STREAMING_ASSETS_PATH = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    STREAMING_ASSETS_PATH = "jar:file://" + Application.dataPath + "!/assets/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    STREAMING_ASSETS_PATH = Application.dataPath + "/Raw/";
                }
            }

            // The name is used as a path below the platform folder, without any lookup in the
            // bundle list.
            var url = STREAMING_ASSETS_PATH + platform + "/" + name;
            var bundleName = ExtractName(name);
            // A bundle cached under the same name is unloaded and removed before reloading it.
            if (Bundles.ContainsKey(bundleName))
            {
                if (Bundles[bundleName] != null)
                {
                    Bundles[bundleName].Unload(false);
                }
                Bundles.Remove(bundleName);
            }
            Debug.Log("Try LoadBundle " + url);
            // The random query makes each URL unique while the CRC still checks the content.
            var www = WWW.LoadFromCacheOrDownload(url + AntiCache, 0, crc);

            yield return www;

            AssetBundle bundle;
            if (!string.IsNullOrEmpty(www.error))
            {
                // An absolute name is fetched as given; otherwise BaseUrl is joined straight to
                // the platform folder, so it must end with a separator.
                url = name.Contains("://") ? name : BaseUrl + platform + "/" + name;

                if (Bundles.ContainsKey(bundleName))
                {
                    if (Bundles[bundleName] != null)
                    {
                        Bundles[bundleName].Unload(false);
                    }
                    Bundles.Remove(bundleName);
                }
                Debug.Log("Try again LoadBundle " + url);

                www.Dispose();
                www = WWW.LoadFromCacheOrDownload(url + AntiCache, 0, crc);


                yield return www;
                bundle = www.assetBundle;
            }
            else
            {
                bundle = www.assetBundle;
            }
            www.Dispose();

            // If neither source produced a bundle, the callback is never invoked.
            if (bundle == null) yield break;
            // The new bundle stays loaded in the cache so its assets remain usable until the same
            // name is loaded again.
            if (!Bundles.ContainsKey(bundleName))
            {
                Bundles.Add(bundleName, bundle);
            }
            else
            {
                Bundles[bundleName] = bundle;
            }

            // Tries the name itself, then each extension in order; the first asset found is cast
            // to T, which throws if it is another type. If none is found, no callback happens.
            foreach (var ext in Extensions)
            {
                var result = bundle.LoadAsset(name + ext);
                if (result == null) continue;
                callback((T)result);
                yield break;
            }
        }

        /// <summary>
        /// Strips the extension from a bundle name.
        /// </summary>
        /// <returns>The name without extension.</returns>
        /// <param name="nm">The bundle name.</param>
        private static string ExtractName(string nm)
        {
            const StringComparison comp = StringComparison.Ordinal;
            int pos = nm.LastIndexOf (".", comp);
            // A name without a dot is returned unchanged; otherwise only the last extension is
            // cut, so "ui/panel.prefab" becomes "ui/panel" and "a.b.c" becomes "a.b".
            if (pos < 0) {return nm;}
            return nm.Substring (0, pos);
        }

        private static IEnumerator CheckBundles(BundleData[] bundles, UnityAction<bool> resulCallback, UnityAction progress = null)
        {
            _bundlesData = bundles;
            // In the editor without EditorReplace nothing is test-loaded and success is reported
            // at once.
            if (EditorReplace.Length == 0 && Application.isEditor)
            {
                resulCallback(true);
                yield break;
            }
            // Tracks failure per URL; a duplicate Url in the list makes Add throw.
            var requests = new Dictionary<string, bool>();
            foreach (var bundleData in _bundlesData)
            {
                requests.Add(bundleData.Url, false);
                // Bundles are checked one after another, since each Load is awaited before the
                // next starts.
                yield return Load(bundleData.Url, bundleData.Crc, (url, bundle) =>
                                                                        {
                                                                            if (bundle == null)
                                                                            {
                                                                                requests[url] = true;
                                                                            }
                                                                            else
                                                                            {
                                                                                // A bundle that loaded is unloaded fully right away;
                                                                                // the check only proves it can be loaded.
                                                                                bundle.Unload(true);
                                                                            }
                                                                            if (progress != null)
                                                                                progress();
                                                                        });
            }
            // True only when no bundle failed; an empty list also gives true.
            resulCallback(requests.All(r => !r.Value));
        }

        private static IEnumerator Load(string url, uint crc, UnityAction<string, AssetBundle> callback)
        {
            // The bundle file name is the part after the last slash, or the whole url when there
            // is none.
            var name = url.Substring(url.LastIndexOf('/') + 1);

            var platform = Application.platform.ToString().Replace("IPhonePlayer", "iOS");
            if (Application.isEditor)
            {
                // Matches the Platform property so the check reads the same folder as the editor
                // loaders.
                platform = EditorReplace.Length > 0 ? EditorReplace : "Android";
            }
            string STREAMING_ASSETS_PATH = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/" + platform + "/";
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    STREAMING_ASSETS_PATH = "jar:file://" + Application.dataPath + "!/assets/" + platform + "/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    STREAMING_ASSETS_PATH = Application.dataPath + "/Raw/" + platform + "/";
                }
            }
            // On WebGL the streaming assets path is used as a plain URL without a file scheme.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                STREAMING_ASSETS_PATH = Application.streamingAssetsPath + "/" + platform + "/";
            }
            var www = WWW.LoadFromCacheOrDownload(STREAMING_ASSETS_PATH + name, 0, crc);
            yield return www;
            // A load that reports no error but yields no bundle also falls back to the remote
            // source.
            if (!string.IsNullOrEmpty(www.error) || www.assetBundle == null)
            {
                www.Dispose();
                // BaseUrl is trimmed of a trailing slash before one is added, so both forms of
                // BaseUrl work here.
                www = WWW.LoadFromCacheOrDownload(url.Contains("://") ? url : BaseUrl.TrimEnd('/') + "/" + platform + "/" + name, 0, crc);
                yield return www;
                // The original url is passed back so the caller can mark its entry in the results.
                callback(url, !string.IsNullOrEmpty(www.error) ? null : www.assetBundle);
            }
            else
            {
                callback(url, www.assetBundle);
            }

            if (www.assetBundle != null)
            {
                www.assetBundle.Unload(false);
            }
            www.Dispose();
        }

        #endregion

        #region GetPath

        /// <summary>
        /// 获取资源目录下AssetBundles
        /// </summary>
        public static string GetAssetsFilePath()
        {
            // On desktop EditorReplace is appended with no trailing slash; on mobile fixed Android
            // or iOS folders are used instead.
            var STREAMING_ASSETS_PATH = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/" + EditorReplace;
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    STREAMING_ASSETS_PATH = "jar:file://" + Application.dataPath + "!/assets/Android/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    STREAMING_ASSETS_PATH = Application.dataPath + "/Raw/iOS/";
                }
            }
            return STREAMING_ASSETS_PATH;
        }

        /// <summary>
        /// 获取AssetBundle目录下List.txt
        /// </summary>
        /// <returns></returns>
        public static String GetAssetsListPath()
        {
            // Returns the streaming assets root for the current platform, with no platform folder
            // appended.
            string STREAMING_ASSETS_PATH = "file:///" + Application.streamingAssetsPath.TrimStart('/') + "/";
            if (Application.isMobilePlatform)
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    STREAMING_ASSETS_PATH = "jar:file://" + Application.dataPath + "!/assets/";
                }
                else if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    STREAMING_ASSETS_PATH = Application.dataPath + "/Raw/";
                }
            }
            return STREAMING_ASSETS_PATH;
        }

        #endregion
    }
}
