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
        /// beforeShot runs first (to hide what must not be in the picture); the shot is taken at the
        /// end of that frame.
        /// </summary>
        public static void ShareScreen(Action beforeShot)
        {
            UnityTools.Tools.MonoTools.Coroutine(Shot(beforeShot));
        }

        private static IEnumerator Shot(Action beforeShot)
        {
            if (beforeShot != null)
                beforeShot();

            yield return new WaitForEndOfFrame();

            var path = Path.Combine(Application.persistentDataPath, "share.png");
            Application.CaptureScreenshot(path);
            Debug.Log("Share screen: " + path);
        }
    }
}
