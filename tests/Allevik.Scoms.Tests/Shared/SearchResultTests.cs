/*
 * Checks that global search JSON read with web defaults (camelCase names) becomes
 * StaffSearchResponse objects, even when the target type is the SearchResult base. It also checks
 * that serializing through the base type still writes the derived fields.
 */
using System.Text.Json;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Xunit;

namespace Allevik.Scoms.Tests;

public class SearchResultTests
{
    [Fact]
    public void GlobalSearchRowsAreReadAsStaffSearchResponses()
    {
        var json = """[{"type":"Student","id":7,"fullName":"Asha Rai","photoUrl":"a.jpg"},{"type":"Employee","id":3}]""";
        var results = JsonSerializer.Deserialize<List<SearchResult>>(json, new JsonSerializerOptions(JsonSerializerDefaults.Web));

        var student = Assert.IsType<StaffSearchResponse>(results![0]);
        Assert.Equal(("Student", 7, "Asha Rai", "a.jpg"), (student.Type, student.Id, student.FullName, student.PhotoUrl));
        // The Employee row has only type and id, yet still becomes a StaffSearchResponse.
        Assert.Equal("Employee", ((StaffSearchResponse)results[1]).Type);

        var written = JsonSerializer.Serialize<SearchResult>(student, new JsonSerializerOptions(JsonSerializerDefaults.Web));
        Assert.Contains("\"fullName\":\"Asha Rai\"", written);
    }
}
