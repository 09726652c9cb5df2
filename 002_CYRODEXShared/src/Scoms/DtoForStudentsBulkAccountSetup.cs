/*
 * Supports bulk setup of student fee accounts. DtoForStudentsBulkAccountSetup pairs the account
 * heads with the students. Each student carries a list of FeeSettings, and each setting names an
 * income type and an Applicable flag. BatchRequestForStudentsAccountSetup wraps the students for
 * submission and derives from ClientTenant.
 */
using CYRODEX.Shared.Tenant;
using System.Security.AccessControl;

namespace CYRODEX.Shared.Scoms;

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
    /// <summary>
    /// IncomeTypeId is short here but int in AccountHeadingsForBulkAccountSetup, so matching a
    /// setting to its heading compares values across the two types.
    /// </summary>
    public short IncomeTypeId { get; set; }
    public bool Applicable { get; set; }
    public int StudentId { get; set; }
}

public class StudentInfoForBulkAccountSetup : DtoForStudentInfo
{
    private string? _studentName;
    public string? StudentName
    {
        get => string.IsNullOrWhiteSpace(_studentName) ? FirstName + " " + LastName : _studentName;
        set => _studentName = value;
    }
    public List<FeeSettingsForBulkAccountSetup> FeeSettings { get; set; } = new();
    public string? Type { get; set; }
    /// <summary>
    /// Unless a non-blank StudentName is assigned, it is built from the current FirstName and LastName values.
    /// </summary>
    public StudentInfoForBulkAccountSetup()
    {
        // String concatenation treats null as empty, and FirstName and LastName are still null at
        // construction, so this stores a single space, which the getter treats as blank.
        StudentName = FirstName + " " +  LastName;
    }
}

public class BatchRequestForStudentsAccountSetup: ClientTenant
{
    public List<StudentInfoForBulkAccountSetup> StudentBulkAccountSetups { get; set; } = new();
}
