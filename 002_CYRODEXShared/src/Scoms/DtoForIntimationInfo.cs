/*
 * Pairs a list of student records with one transaction template; both are null until set.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForIntimationInfo
{
    public List<DtoForIntimationStudentInfo> StudentInfos { get; set; }
    public TransactionTemplate TransactionTemplate { get; set; }
}
