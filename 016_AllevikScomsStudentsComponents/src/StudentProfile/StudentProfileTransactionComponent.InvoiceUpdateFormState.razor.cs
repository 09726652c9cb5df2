/*
 * Adds properties to the partial component that hold state for updating an invoice: income types
 * and months to choose from, the chosen type, month, amount and discount, and a bool flag that
 * starts false.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.DropdDownList;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent
{
    public List<DtoForIncomeType> IncomeTypes { get; set; }
    public short IncomeTypeId { get; set; }
    public DtoForMonth SelectedMonthForInvoiceUpdate { get; set; }
    public decimal InvoiceAmount { get; set; }
    public bool MiscBillSpinner { get; set; } = false;
    /// <summary>
    /// Keyed by short, the same type as IncomeTypeId, and holds DtoForIncomeType items, the element
    /// type of IncomeTypes.
    /// </summary>
    public ScomsDropdownList<short, DtoForIncomeType> IncomeTypeDropdown { get; set; }
    public DtoForIntimationInfo TransactionDetailsForInvoice { get; set; }
    public decimal DiscountForInvoiceUpdate { get; set; }
    public List<DtoForMonth> Months { get; set; }
}
