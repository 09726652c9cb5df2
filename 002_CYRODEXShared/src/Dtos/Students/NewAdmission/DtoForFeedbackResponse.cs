/*
 * Result of a feedback create call; its Status is an int, not text.
 */
namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForFeedbackResponse
    {
        public bool IsCreateSuccessful { get; set; }
        public string Message { get; set; } = null!;
        public int Status { get; set; }
    }
}
