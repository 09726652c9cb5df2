/*
 * Pairs an income type id with its account name.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForIncomeHead
{
    public int IncomeTypeId { get; set; }
    public string AccountName { get; set; }
}
