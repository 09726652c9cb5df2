/*
 * Names one upcoming billed month with its id, year, class, account and income type.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForUpCommingBilledMonth
{
    public int MonthId { get; set; }
    public string MonthName { get; set; }
    public string Name { get; set; }
    public string Year { get; set; }
    public string ClassName { get; set; }
    public string AccountName { get; set; }
    public int IncomeTypeId { get; set; }
}
