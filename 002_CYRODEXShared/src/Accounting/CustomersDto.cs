/*
 * A flat data carrier mixing customer contact fields with invoice line fields such as item,
 * quantity, rate, tax and amounts.
 */
namespace CYRODEX.Shared.Accounting;

public class CustomersDto
{
    public string Heading { get; set; }
    public string PaymentStatus { get; set; }
    public int AccountId { get; set; }
    public string Type { get; set; }
    /// <summary>
    /// DiscountPercent, like Rate, is held as a string, while Discount, SubTotal, Tax and NetAmount
    /// are decimals. Any arithmetic across them must parse the strings first.
    /// </summary>
    public string DiscountPercent { get; set; }
    public int ItemsId { get; set; }
    public string Key { get; set; }
    public string ItemName { get; set; }
    public int Quantity { get; set; }
    public string Rate { get; set; }
    public decimal SubTotal { get; set; }
    public bool IsTaxable { get; set; }
    public decimal Tax { get; set; }
    public decimal NetAmount { get; set; }
    public decimal Discount { get; set; }
    public string Remarks { get; set; }
    /// <summary>
    /// Name, ItemName and ItemsName are separate properties; each must be set on its own.
    /// </summary>
    public string Name { get; set; }
    public string Address { get; set; }
    public string ItemsName { get; set; }
    public string Stock { get; set; }
    public string PanNo { get; set; }
    public string Fax { get; set; }
    public string Email { get; set; }
    public string ContactPerson { get; set; }
    public string ContactNo { get; set; }
    public int TypeId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string PhoneNo { get; set; }
    public bool IsActive { get; set; }
    public int DuesDays { get; set; }
}
