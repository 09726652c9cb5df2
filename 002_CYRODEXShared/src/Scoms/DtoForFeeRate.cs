/*
 * Fee rate for an office and year, with its heading, account, period and bus stop link.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForFeeRate
{
    /// <summary>
    /// Decimal, so rates are held exactly; Period below is free text rather than an enum.
    /// </summary>
    public decimal Rate { get; set; }
    public int OfficeId { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime LastUpdatedDateTime { get; set; }
    public bool IsActive { get; set; }
    public bool IsTransportation { get; set; }
    public int YearId { get; set; }
    public int RateId { get; set; }
    public string Heading { get; set; }
    public int AyearId { get; set; }
    public int BusStopId { get; set; }
    public string AccountName { get; set; }
    public string Period { get; set; }
}
