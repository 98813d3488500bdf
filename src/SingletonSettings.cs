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
        public new static void LoadInstance()
        {
            Instance = new GameObject(typeof(T).Name).AddComponent<T>();
            TextAsset settings = Resources.Load<TextAsset>("Settings/" + typeof(T).Name);
            if (settings != null)
            {
                JsonConvert.PopulateObject(settings.text, Instance);
            }

            Instance.LoadData();
        }
    }
}
