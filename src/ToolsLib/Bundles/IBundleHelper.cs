/*
 * Hook through which BundleManager loads assets straight from a path when running in the editor
 * without EditorReplace.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ToolsLib.Bundles
{
    public interface IBundleHelper
    {
        IEnumerable<Object> LoadAllAssetsAtPath(string path);

        void LoadAsset<T>(string name, UnityAction<T> callback) where T : Object;
    }
}
