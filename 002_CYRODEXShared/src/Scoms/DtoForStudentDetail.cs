/*
 * Holds one student's enrolment record for an academic year. It carries the ids for class,
 * section, shift, group, house, hostel, bus stop and route, the roll number, status text and
 * fee-related amounts, alongside display names such as ClassName and BusStopName. It also holds
 * transport change fields (ToBusTopId, ToRouteId, ChangeStatus, DirectionType) and a class change
 * status. DtoForStudentInfoDisplayInDashboard extends it, and DtoForStudentMain keeps a list of
 * these as StudentDetails.
 */
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForStudentDetail : ClientTenant
{
    public int DetailId { get; set; }
    public int StudentId { get; set; }
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    public short ShiftId { get; set; }
    public short GroupId { get; set; }
    public short HouseId { get; set; }
    public short HostelId { get; set; }
    public short BusStopId { get; set; }
    public short AYearId { get; set; }
    public short FreeId { get; set; }
    public short RollNo { get; set; }
    public string? DsBr { get; set; }
    public string? BoardersType { get; set; }
    public string? SymbolNo { get; set; }
    /// <summary>
    /// IsActive is a string here, unlike the bool flags around it, so comparisons must use its text
    /// value.
    /// </summary>
    public string IsActive { get; set; }
    public string? DropDate { get; set; }
    public string? Reason { get; set; }
    public bool FineRebate { get; set; } = false;
    public short BusRouteId { get; set; }
    public bool IsUp { get; set; } = false;
    public string? RegNo { get; set; }
    public string? Year { get; set; }
    public string? ClassName { get; set; }
    public string? SectionName { get; set; }
    public string? BusStopName { get; set; }
    public PrimaryContact PrimaryContact { get; set; }
    public TransportationUsesType UsesType { get; set; }
    public short LevelId { get; set; }
    public int LastUpdatedBy { get; set; }
    /// <summary>
    /// ToBusTopId and ToRouteId are int here, while the matching fields in
    /// DtoForStudentBusRouteStop are short, so copying values across needs a narrowing cast.
    /// </summary>
    public int ToBusTopId { get; set; }
    public int ToRouteId { get; set; }
    public TransportationChangeStatus ChangeStatus { get; set; }
    public StudentClassChangeStatus ClassChangeStatus { get; set; }
    /// <summary>
    /// Defaults to Both, the same default as DtoForStudentBusRouteStop.
    /// </summary>
    public DirectionType DirectionType { get; set; } = DirectionType.Both;
    public string? EmisNo { get; set; }
    public short ScholarshipTypeId { get; set; }
    public string? ScholarshipType { get; set; }
    public decimal InvoiceDiscount { get; set; }
    public decimal ReceiptDiscount { get; set; }
    public int BatchId { get; set; } = 0;
    public bool IsCurrent { get; set; }
    public string? Batch { get; set; }
    public string ProfilePicture { get; set; }
    public int CountryId { get; set; }
    public string Email { get; set; }
    public string Status { get; set; }
    public int OfcId { get; set; }
    public decimal BusFee { get; set; }
    public string ExamRollNo { get; set; }
}
