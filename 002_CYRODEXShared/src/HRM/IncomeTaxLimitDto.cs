/*
 * Defines one income tax band, a Tax value for amounts between MinAmount and MaxAmount, for a
 * marital status and a fiscal year.
 */
namespace CYRODEX.Shared.HRM;

public class IncomeTaxLimitDto
{
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int Id { get; set; }
    public int FYearId { get; set; }
    public decimal Tax { get; set; }
    public decimal MinAmount { get; set; }
    public decimal MaxAmount { get; set; }
    public int MaritalStatus { get; set; }
}
