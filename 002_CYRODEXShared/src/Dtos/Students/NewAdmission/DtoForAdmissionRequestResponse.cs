/*
 * Result of an admission request: a success flag, a message and a status held as text.
 */
namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForAdmissionRequestResponse
    {
        public bool IsCreateSuccessful { get; set; }
        public string Message { get; set; } = null!;
        public string Status { get; set; } = null!;
    }
}
