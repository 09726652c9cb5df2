namespace CYRODEX.Shared.Scoms;

public class DtoForMarkDerivation
{
    public int ExamTypeId { get; set; }
    public string ExamType { get; set; }
    public int DExamTypeId { get; set; }
    public string ThPc { get; set; }
    public string PrPc { get; set; }
    public bool IsActive { get; set; }
    public int ExamTypeID { get; set; }
    public int LevelId { get; set; }
    public int AyearId { get; set; }
    public int Id { get; set; }
    public string CreatedBy { get; set; }
    public string LastUpdatedBy { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public string ClassIds { get; set; }
}
