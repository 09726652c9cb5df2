using System.Text.Json;
using System.Text.Json.Serialization;

namespace CYRODEX.Shared.Scoms.Examinations;

public class DtoForGradeSheet
{
    /// <summary>The grade sheet as the server sends it, handed whole to the page's PDF.</summary>
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Data { get; set; } = new();
}
