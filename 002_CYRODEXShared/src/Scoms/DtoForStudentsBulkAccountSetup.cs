using CYRODEX.Shared.Tenant;
using System.Security.AccessControl;

namespace CYRODEX.Shared.Scoms;

/// <summary>
/// Bulk fee setup data: the account heads and the students, each list starting empty.
/// </summary>
public class DtoForStudentsBulkAccountSetup
{
    public List<AccountHeadingsForBulkAccountSetup> AccountHeads { get; set; } = new();
    public List<StudentInfoForBulkAccountSetup> Students { get; set; } = new();
}

public class AccountHeadingsForBulkAccountSetup
{
    public int IncomeTypeId { get; set; }
    public string? AccountName { get; set; }
}

public class FeeSettingsForBulkAccountSetup
{
    public int Id { get; set; }
    public short IncomeTypeId { get; set; }
    public bool Applicable { get; set; }
    public int StudentId { get; set; }
}

public class StudentInfoForBulkAccountSetup : DtoForStudentInfo
{
    public string? StudentName { get; set; }
    public List<FeeSettingsForBulkAccountSetup> FeeSettings { get; set; } = new();
    public string? Type { get; set; }
    /// <summary>
    /// StudentName is built once, when the object is created, from the FirstName and LastName
    /// values at that moment.
    /// </summary>
    public StudentInfoForBulkAccountSetup()
    {
        StudentName = FirstName + " " +  LastName;
    }
}

/// <summary>
/// Tenant-scoped batch of student fee setups.
/// </summary>
public class BatchRequestForStudentsAccountSetup: ClientTenant
{
    public List<StudentInfoForBulkAccountSetup> StudentBulkAccountSetups { get; set; } = new();
}
