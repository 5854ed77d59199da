using System.Collections.Generic;
using UnityEngine;

namespace UnityTools.Localization
{
    /// <summary>
    /// Translated texts by key. A translation is a plain text asset ("translation.&lt;lang&gt;" in the
    /// bundles) with one <c>key=value</c> a line: the key is everything before the first '=' (as the
    /// code asks for it, e.g. <c>$youget</c>), the value everything after it, where <c>\n</c> stands
    /// for a line break and <c>{0}</c>, <c>{1}</c> ... take the arguments of Get. Blank lines and
    /// lines starting with '#' are skipped.
    /// </summary>
    public static class LanguageManager
    {
        private static string _language;
        private static Dictionary<string, string> _texts = new Dictionary<string, string>();

        /// <summary>
        /// Replaces all texts with those of translation; a later line with the same key wins.
        /// </summary>
        public static void SetTranslations(string language, TextAsset translation)
        {
            _language = language;
            _texts = new Dictionary<string, string>();
            foreach (var line in translation.text.Split('\n'))
            {
                var l = line.TrimEnd('\r');
                int i = l.IndexOf('=');
                if (l.Length == 0 || l[0] == '#' || i < 0)
                    continue;
                _texts[l.Substring(0, i).Trim()] = l.Substring(i + 1).Replace("\\n", "\n");
            }
            Debug.Log("Translation " + _language + ": " + _texts.Count + " texts");
        }

        /// <summary>
        /// The text of key with args put in place of {0}, {1} ...; the key itself when the loaded
        /// translation has no such key.
        /// </summary>
        public static string Get(string key, params string[] args)
        {
            string text;
            if (!_texts.TryGetValue(key, out text))
                return key;
            for (int i = 0; i < args.Length; i++)
            {
                text = text.Replace("{" + i + "}", args[i]);
            }
            return text;
        }
    }
}
