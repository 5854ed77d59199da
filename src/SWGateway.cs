/*
 * Publishes the MainNet controller set in the inspector as static Main during Awake, alongside
 * shared connection flags.
 */
using UnityEngine;

public class SWGateway: MonoBehaviour
{
    public SWNetController MainNet;
    public static SWNetController Main;

    void Awake()
    {
        Main = MainNet;
    }

    public static bool FirstConnection = true;
    public static bool Disconnected = false;
}
