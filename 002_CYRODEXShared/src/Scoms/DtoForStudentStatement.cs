/*
 * Holds one line of a student's account statement: debit and credit amounts with their tax,
 * discount, balance, remarks, reference and billed month, plus FunctionName, Function, Method and
 * Icon text fields.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentStatement
{
    public int DetailId { get; set; }
    public int MasterId { get; set; }
    public int StudentId { get; set; }
    public string? AccountName { get; set; }
    public string? SaveDate { get; set; }
    public double DrAmount { get; set; }
    public double CrAmount { get; set; }
    public double DrTax { get; set; }
    public double CrTax { get; set; }
    public double Discount { get; set; }
    public double Balance { get; set; }
    public string? Remarks { get; set; }
    public string? Ref { get; set; }
    public int BilledMonthId { get; set; }
    public string? FunctionName { get; set; }
    public string? Function { get; set; }
    public string? Method { get; set; }
    public string? Icon { get; set; }
}
