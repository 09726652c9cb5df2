namespace Allevik.Scoms.Shared.Dtos
{
    /// <summary>
    /// One student's row of the result ledger: the summary, a cell per class subject in order, and
    /// the per-exam details.
    /// </summary>
    public class MarkLedgersDto
    {
        public int StudentID { get; set; }
        public string StudentName { get; set; }
        public int RollNo { get; set; }
        public string ClassName { get; set; }
        public string SectionName { get; set; }
        public string BoardReg { get; set; }
        public string BoardSym { get; set; }
        public string ExamTypeName { get; set; }
        public string ExamSyml { get; set; }
        public int SchoolDays { get; set; }
        public int PresentDays { get; set; }
        public double TotalMarks { get; set; }
        public double Percentage { get; set; }
        public double AGpa { get; set; }
        public int RankClass { get; set; }
        public int RankSec { get; set; }
        public string Result { get; set; }
        public string FailSubjects { get; set; }
        public string Remark { get; set; }
        public List<MarkLedgerSubject> Students { get; set; } = new List<MarkLedgerSubject>();
        public List<MarkLedgerDetail> Details { get; set; } = new List<MarkLedgerDetail>();
    }

    /// <summary>
    /// A student's marks in one subject of the ledger; IsGrade subjects show GradeOrm instead of marks.
    /// </summary>
    public class MarkLedgerSubject
    {
        public bool IsGrade { get; set; }
        public string GradeOrm { get; set; }
        public double ExamMarkObt { get; set; }
        public double InternalMarkObt { get; set; }
        public double SubjectTotMarks { get; set; }
    }
}
