/*
 * Holds one exam type's ledger line for a student: exam identity, attendance, grand totals, ranks,
 * result, grading sheet counts and a list of per subject marks. SubjectMarks starts empty, so a
 * ledger with no subjects serializes as an empty array rather than null. SubjectMarks keeps
 * subject level limits next to separate theory, practical and total fields.
 */
using System.Collections.Generic;

namespace Allevik.Scoms.Shared.Dtos
{
    public class MarkLedgerDetail
    {
        // Exam Type Info
        public int ExamTypeId { get; set; }
        public string ExamTypeName { get; set; }
        public string ExamSymbolNo { get; set; }
        
        // Grand Summary Info
        public int Sdays { get; set; }
        public int Pdays { get; set; }
        public double TotalMarks { get; set; }
        public double Percentage { get; set; }
        public double Gpa { get; set; }              // Overall GPA
        public int RankClass { get; set; }           // Class Rank
        public int RankSec { get; set; }             // Section Rank
        public string Result { get; set; }
        public int FailCount { get; set; }
        public string MarkRemark { get; set; }
        
        // Aggregated for Grading Sheet Mode
        public int Ngcount { get; set; }
        public string GradeRemark { get; set; }

        // Subject List
        public List<SubjectMarks> SubjectMarks { get; set; } = new List<SubjectMarks>();
    }

    public class SubjectMarks
    {
        public int SubjectId { get; set; }
        /// <summary>
        /// IsGrade is an int here, while ResultDetailData.IsGrade is a bool, so mapping between the
        /// two needs an explicit conversion.
        /// </summary>
        public int IsGrade { get; set; }
        public string Grade { get; set; }
        
        /// <summary>
        /// These are subject level limits. The theory and practical values sit in their own fields
        /// below and are not derived from these.
        /// </summary>
        public double FullMark { get; set; }
        public double PassMark { get; set; }

        // Theory
        public double ThPM { get; set; }
        public string ThG { get; set; }

        // Practical
        public double PrPM { get; set; }
        public string PrG { get; set; }

        // Total
        public double TotalTh { get; set; }
        public double TotalPr { get; set; }
        public double Total { get; set; }
        public string TG { get; set; }
    }
}
