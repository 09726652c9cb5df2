/*
 * Holds one office calendar and attendance row, adding date, month, closure, event and in and out
 * time fields to whatever ClientTenant supplies. Every date and time here is passed as a string,
 * so no format is checked by this class.
 */
using CYRODEX.Shared.Tenant;

namespace CYRODEX.Shared.Scoms;

public class DtoForOfficeCalender : ClientTenant
{
    public string DateVS { get; set; }
    public int MonthId { get; set; }
    public bool IsClosed { get; set; }
    public string EventName { get; set; }
    public int Id { get; set; }
    public int OfficeId { get; set; }
    public string AttendDate { get; set; }
    public string Status { get; set; }
    public string OfficeIn { get; set; }
    public string OfficeOut { get; set; }
    public string Remarks { get; set; }
    public string BsDate { get; set; }
    public string InTime { get; set; }
    public string OutTime { get; set; }
}
