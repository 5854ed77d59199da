/*
 * Serializable record of one bundle: its name, URL and CRC.
 */
namespace UnityTools.Bundles
{
    [System.Serializable]
    public class BundleData
    {
        public uint Crc;
        public string Url;
        public string Name;
    }
}
