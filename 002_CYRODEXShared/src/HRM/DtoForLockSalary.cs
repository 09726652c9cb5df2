/*
 * Sets or clears the lock flag on the salary record given by SmId.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForLockSalary
{
    public int SmId { get; set; }
    public bool IsLock { get; set; }
}
