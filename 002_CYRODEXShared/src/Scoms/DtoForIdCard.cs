/*
 * Flat set of values for printing a student ID card. It includes photo, codes, contact details,
 * bus stops and academic placement.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForIdCard
{
    public string FromBusStopName { get; set; }
    public string ToBusStopName { get; set; }
    public string FatherName { get; set; }
    public string ClassName { get; set; }
    public string MobileNo { get; set; }
    public string StudentMobileNo { get; set; }
    public string ProfilePicture { get; set; }
    public string StudentName { get; set; }
    /// <summary>
    /// A short, as in DtoForBusCardPdf, while other records keep roll numbers as strings.
    /// </summary>
    public short RollNo { get; set; }
    public string SectionName { get; set; }
    public int StudentId { get; set; }
    public string Dob { get; set; }
    public string Address { get; set; }
    public string BloodGroup { get; set; }
    public string GroupName { get; set; }
    public string UserName { get; set; }
    public string QrCode { get; set; }
    public string BarCode { get; set; }
    public string Email { get; set; }
    public string ProfilePictureSign { get; set; }
    /// <summary>
    /// Class and Section sit alongside ClassName and SectionName as separate strings, and nothing
    /// here keeps them in step.
    /// </summary>
    public string Class { get; set; }
    public string Section { get; set; }
    /// <summary>
    /// An enum here, whereas DtoForBusCardPdf stores PrimaryContact as a string.
    /// </summary>
    public CYRODEX.Shared.Enum.PrimaryContact PrimaryContact { get; set; }
    public string PrimaryContactNum { get; set; }
    public string DobAd { get; set; }
    public string BusStopName { get; set; }
    public string Faculty { get; set; }
    public string Program { get; set; }
}
