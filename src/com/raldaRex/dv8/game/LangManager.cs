using System;
using System.Collections.Generic;
using System.Xml;
using System.Text.RegularExpressions;

using UnityEngine;

using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game
{
    /// <summary>
    /// A static class that handles language translation/queries
    /// 
    /// Comment tags:
    /// @ Visible on UI
    /// # To lower
    /// ~ To upper
    /// </summary>
    public static class LangManager
    {
        public static string Language { get { return language; } }

        private static Dictionary<string, string> schema;
        private static Dictionary<string, string> engine;
        private static string language;

        /// <summary>
        /// Sets a language by SystemLanguage matching all the supported language names
        /// </summary>
        /// <param name="lang"></param>
        public static void SetLanguage(SystemLanguage lang)
        {
            string fileName = null;
            foreach (SupportedLanguage supported in GameSettings.Language.languages)
            {
                if(lang == supported.language) { fileName = supported.fileName; break; }
            }

            if (fileName == null) SetLanguage(GameSettings.Language.defaultFile);
            else SetLanguage(fileName);
        }

        /// <summary>
        /// Sets a language by its lang file name - composition resource names
        /// </summary>
        /// <param name="langName"></param>
        public static void SetLanguage(string langName)
        {
            // Asking for the language already loaded returns early, so neither table is rebuilt or
            // re-resolved.
            if (language == langName) return;

            string pathEngine = GameSettings.Language.engineLangPath;
            string pathSchema = GameSettings.Language.schemaLangPath;
            string defaultFile = GameSettings.Language.defaultFile;

            schema = new Dictionary<string, string>();
            engine = new Dictionary<string, string>();

            // A missing engine table falls back silently to the default file. A missing schema
            // table is logged, the default schema file is loaded in its place, and the reported
            // language changes to the default name.
            if(!LoadInto(pathEngine + langName, engine)) LoadInto(pathEngine + defaultFile, engine);
            if (!LoadInto(pathSchema + langName, schema))
            {
                GameManager.UI.ConsoleLog(ConsoleLogType.ERROR, string.Format("Language {0} is not supported! Loading {1}.xml instead...", langName, defaultFile));
                LoadInto(pathSchema + defaultFile, schema);
                language = defaultFile;
            }
            else language = langName;

            // References resolve against the freshly loaded tables through L.S. Schema is checked
            // before engine, so a key in both resolves to the schema text. Nested references are
            // expanded one level only.
            Dictionary<string, string> holdingDictionary = new Dictionary<string, string>();
            foreach(var kvp in engine)
            {
                holdingDictionary[kvp.Key] = DoReferences(kvp.Value);
            }
            engine = holdingDictionary;

            holdingDictionary = new Dictionary<string, string>();
            foreach(var kvp in schema)
            {
                holdingDictionary[kvp.Key] = DoReferences(kvp.Value);
            }
            schema = holdingDictionary;
        }

        private static bool LoadInto(string fileName, Dictionary<string, string> dictionary)
        {
            // Load the file
            TextAsset asset = (TextAsset)Resources.Load(fileName, typeof(TextAsset));
            if(asset == null) return false;

            XmlDocument file = new XmlDocument();
            file.XmlResolver = null;
            file.LoadXml(asset.text);

            // Only direct children of the first node are read. A leading declaration or comment
            // would make that node the wrong parent.
            XmlNode parent = file.FirstChild; // resources

            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.Attributes == null) continue;

                XmlAttribute name = child.Attributes["name"];
                XmlAttribute value = child.Attributes["value"];

                if (name != null && value != null)
                {
                    // When a key repeats in one file, the first entry is kept and later ones are
                    // skipped.
                    if (dictionary.ContainsKey(name.Value)) continue; // Overriden

                    // Add a line translation
                    dictionary.Add(name.Value, value.Value.Replace("\\n", "\n"));
                }
            }

            return true;
        }

        private static string DoReferences(string input)
        {
            // Each "{id}" is swapped for the looked-up string. An unknown id resolves to its own
            // name, so "{foo}" becomes "foo".
            string pattern = @"{(\w+)}";
            Regex rgx = new Regex(pattern);

            Match m = rgx.Match(input);
            while (m.Success)
            {
                // The whole match
                string formatted = m.Value;

                // The ID in format
                string id = formatted.Trim('{', '}');

                // Replace with translation
                input = input.Replace("{" + id + "}", L.S(id));

                m = m.NextMatch();
            }


            // Colors
            pattern = @"\[(\w+)\]";
            rgx = new Regex(pattern);

            m = rgx.Match(input);
            while (m.Success)
            {
                // The whole match
                string formatted = m.Value;

                // The ID in format
                string id = formatted.Trim('[', ']');

                if (GameManager.UI.IsColor(id))
                {
                    Color color = GameManager.UI.GetColor(id);
                    input = input.Replace("[" + id + "]", "[" + GameUtil.ColorToHex(color, false) + "]");
                }

                m = m.NextMatch();
            }

            return input;
        }

        public static bool HasString(string name)
        {
            if (schema == null || engine == null) return false;
            if (schema.ContainsKey(name) || engine.ContainsKey(name)) return true;
            return false;
        }

        public static string GetString(string name)
        {
            // Before any language is loaded, and for missing keys, the key itself comes back, so
            // callers never receive null from here.
            if (schema == null || engine == null) return name;
            if (schema.ContainsKey(name)) return schema[name];
            if (engine.ContainsKey(name)) return engine[name];
            return name;
        }

        // Called in the case of 1st launch (no Language ever set)
        public static void LoadDefault()
        {
            // Does nothing once any language is set, so a saved choice is not overwritten.
            if (!string.IsNullOrEmpty(language)) return;
            SetLanguage(GameSettings.Language.defaultFile);
        }
    }

    /// <summary>
    /// Alias for LangManager.GetString
    /// Retrieves the language string based on name
    /// </summary>
    public static class L
    {
        /// <summary>
        /// Formats a timestamped log line
        /// </summary>
        public static string Log(string scope, string log)
        {
            // When logging is disabled this returns an empty string rather than null.
            if (!GameSettings.Read.enableLogging) return string.Empty;
            return "<b>" + System.DateTime.UtcNow.ToLongTimeString() + "</b> <color=#E6E6E6>" + scope + "</color> " + log;
        }

        public static string S(string name)
        {
            return LangManager.GetString(name);
        }

        public static string T(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            // Only the first character chooses the case rule, but TrimStart removes every leading
            // copy of it, so "@@key" looks up "key".
            if (text.StartsWith("@")) return S(text.TrimStart('@'));
            if (text.StartsWith("~")) return S(text.TrimStart('~')).ToUpper();
            if (text.StartsWith("#")) return S(text.TrimStart('#')).ToLower();

            return text;
        }
    }
}
