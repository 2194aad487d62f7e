using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Trigger.Service
{
    /// <summary>
    /// The localised string table: a JSON object of key to text, read from
    /// Config.LocalizationFolder under the streaming assets for the current language.
    /// </summary>
    public class StringService : Service<StringService>
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>();

        protected override void InitService()
        {
            string path = Application.streamingAssetsPath + Config.LocalizationFolder + Language.Current + ".json";
            if (!File.Exists(path))
            {
                Debug.LogError("StringService: no string table at " + path);
                return;
            }

            JsonData table = JsonMapper.ToObject(File.ReadAllText(path));
            foreach (string key in table.Keys)
            {
                _strings[key] = (string)table[key];
            }
        }

        /// <summary>
        /// The text for key, or the key itself when the table has no such entry.
        /// </summary>
        public string Get(string key)
        {
            string value;
            if (_strings.TryGetValue(key, out value))
            {
                return value;
            }

            Debug.LogWarning("StringService: no string for key [" + key + "]");
            return key;
        }
    }
}
