using System.Collections.Generic;

namespace AlvoRo
{
    /// <summary>
    /// A string map kept as one JSON blob; an absent key reads as null.
    /// </summary>
    public class SaveData : Dictionary<string, string>
    {
        public new string this[string key]
        {
            get => TryGetValue(key, out string value) ? value : null;
            set => base[key] = value;
        }
    }
}
