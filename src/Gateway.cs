/*
 * Awake publishes the inspector-assigned SWNetController through static Main, so other code
 * reaches it as Gateway.Main; Main is null until Awake runs.
 */
using ToolsLib.Network;
using UnityEngine;

public class Gateway : MonoBehaviour
{
    public SWNetController MainNet;
    public static bool Disconnected;

    public static SWNetController Main;

    private void Awake()
    {
        Main = MainNet;
    }
}
