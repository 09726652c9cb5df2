/*
 * Result of a talent operation: a success flag, an optional message and an int status code.
 */
namespace CYRODEX.Shared.Dtos.TalentZone.TalentInfo
{
    public class TalentResponse
    {
        public bool IsCreateSuccessful { get; set; }
        public string? Message { get; set; }
        public int StatusCode { get; set; }
    }
}
