using Newtonsoft.Json;
using UnityEngine;

namespace AlvoRo
{
    /// <summary>
    /// A singleton whose [JsonProperty] members come from the TextAsset Settings/&lt;TypeName&gt;,
    /// filled before LoadData runs.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SingletonSettings<T> : Singleton<T> where T : SingletonSettings<T>
    {
        protected override void LoadSettings()
        {
            JsonConvert.PopulateObject(Resources.Load<TextAsset>("Settings/" + typeof(T).Name).text, this);
        }
    }
}
