/*
 * Adds state to the transaction component as plain public properties: lookup lists, a selected
 * income type, two amounts, a busy flag and a dropdown reference, with no logic of their own.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Utilities;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent:ComponentBase
{
    public List<DtoForFeeReceivedAccount> FeeReceivedAccounts { get; set; }
    public List<DtoForIncomeType> IncomeTypes { get; set; }
    /// <summary>
    /// Declared short so it matches the key type of IncomeTypeDropdown.
    /// </summary>
    public short IncomeTypeId { get; set; }
    public decimal InvoiceAmount { get; set; }
    public bool MiscBillSpinner { get; set; }
    public decimal FeeReceiveAmount { get; set; }
    
    /// <summary>
    /// Typed with short keys and DtoForIncomeType items, matching IncomeTypeId and the IncomeTypes
    /// list.
    /// </summary>
    public ScomsDropdownList<short, DtoForIncomeType> IncomeTypeDropdown { get; set; }
}
