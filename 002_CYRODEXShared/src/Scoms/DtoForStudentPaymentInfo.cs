/*
 * Pairs a student name with that student's admission setup record.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentPaymentInfo
{
    public string StudentName { get; set; }
    public DtoForStudentAdmissionSetup StudentAdmissionSetup { get; set; }
}
