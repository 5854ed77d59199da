/*
 * Implements IBundleHelper with stubs: LoadAllAssetsAtPath always returns null, and LoadAsset
 * calls back with null only outside the editor, never inside it.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using ToolsLib.Bundles;

public class BundleEditor : IBundleHelper
{
	public IEnumerable<Object> LoadAllAssetsAtPath(string path)
	{
		return null;
	}

	public void LoadAsset<T>(string name, UnityAction<T> callback) where T : Object
	{
		if (!UnityEngine.Application.isEditor)
			callback(null);
	}
}
