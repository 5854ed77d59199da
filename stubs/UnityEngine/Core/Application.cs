// Stand-in for Unity's Application: platform and paths set by the Host or tests; Quit and OpenURL print.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Data");
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
        public static string streamingAssetsPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");
        public static string identifier { get; set; } = "com.game.shooter";
        public static string version { get; set; } = "1.0";
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform
        {
            get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
        }
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only prints the URL; Unity opens it in the browser or matching app.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

        /// <summary>Writes an empty PNG file (no renderer) under persistentDataPath for a relative name.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // Writes a file of zero bytes; Unity saves a PNG of the rendered screen.
            File.WriteAllBytes(path, new byte[0]);
            Console.WriteLine("CaptureScreenshot " + path);
        }
    }
}
