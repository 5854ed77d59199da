/*
 * Holds a base URL together with bundle data keyed by string name.
 */
using System.Collections.Generic;
using ToolsLib.Bundles;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BundlesList
{
    public string BaseUrl;
    public Dictionary<string, BundleData> Bundles;
}
