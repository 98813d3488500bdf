/*
 * Settings for one tutorial, read from JSON by Json.NET; each JsonProperty name is the property's
 * own name, and the attribute lets Json.NET write the private setters.
 */
using Newtonsoft.Json;

public class TutorialSettings
{
    [JsonProperty(nameof(Id))] public string Id { get; private set; }
    [JsonProperty(nameof(TextId))] public string TextId { get; private set; }
    [JsonProperty(nameof(InstantShow))] public bool InstantShow { get; private set; }
    [JsonProperty(nameof(InstantHide))] public bool InstantHide { get; private set; }
    [JsonProperty(nameof(ClickForwarding))] public bool ClickForwarding{ get; private set; }
    /// <summary>
    /// Index into TutorialPopup's array of character sprites.
    /// </summary>
    [JsonProperty(nameof(GirlIndex))] public int GirlIndex{ get; private set; }
}
