/*
 * Values for printing one student's bus card; every field except RollNo is a string.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBusCardPdf
{
    public string Email { get; set; }
    public string ProfilePictureSign { get; set; }
    public string StudentName { get; set; }
    public string Class { get; set; }
    public string Section { get; set; }
    public string BusStop { get; set; }
    /// <summary>
    /// A short, so roll numbers here must be numeric and no larger than 32767.
    /// </summary>
    public short RollNo { get; set; }
    public string ProfilePicture { get; set; }
    public string ExpiryDate { get; set; }
    public string OfficeCode { get; set; }
    public string PrimaryContact { get; set; }
    public string PrimaryContactNum { get; set; }
}
