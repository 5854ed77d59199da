using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace FacebookTools
{
    /// <summary>
    /// Shares a screenshot of the game. No share service is joined, so the shot is saved and the
    /// share is logged.
    /// </summary>
    public static class SocialTools
    {
        /// <summary>
        /// The shot is taken at the end of the frame and handed on; onShared runs then (the menu
        /// hides its spinner there).
        /// </summary>
        public static void ShareScreen(Action onShared)
        {
            UnityTools.Tools.MonoTools.Coroutine(Shot(onShared));
        }

        private static IEnumerator Shot(Action onShared)
        {
            yield return new WaitForEndOfFrame();

            var path = Path.Combine(Application.persistentDataPath, "share.png");
            Application.CaptureScreenshot(path);
            Debug.Log("Share screen: " + path);
            if (onShared != null)
                onShared();
        }
    }
}
