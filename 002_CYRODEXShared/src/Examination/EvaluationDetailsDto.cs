/*
 * Holds one student's evaluated result for a single subject within an evaluation master, with
 * parallel Th- and Pr-prefixed groups of settings, marks, grades and absence flags, plus overall
 * totals and result text.
 */
namespace CYRODEX.Shared.Examination
{
    public class EvaluationDetailsDto
    {
        public int DetailId { get; set; }
        public int MasterId { get; set; }
        public int StudentId { get; set; }
        public string SubjectName { get; set; }
        public string ThCode { get; set; }
        public string PrCode { get; set; }
        /// <summary>
        /// Marks and weights are single-precision floats, so decimal marks are stored approximately
        /// and sums can show small rounding differences.
        /// </summary>
        public float ThFm { get; set; }
        public float ThPm { get; set; }
        public float ThCr { get; set; }
        public float PrFm { get; set; }
        public float PrPm { get; set; }
        public float PrCr { get; set; }
        public bool IsGrade { get; set; }
        public bool IsExtra { get; set; }
        public bool IsOptional { get; set; }
        /// <summary>
        /// Absence is flagged apart from the marks, so a zero mark and an absent entry stay
        /// distinguishable.
        /// </summary>
        public bool ThAbsent { get; set; }
        public bool PrAbsent { get; set; }
        public bool IsChance { get; set; }
        public float TotalTh { get; set; }
        public float TotalPr { get; set; }
        public float Total { get; set; }
        public float Ptg { get; set; }
        public float ThP { get; set; }
        public string ThG { get; set; }
        public float PrP { get; set; }
        public string PrG { get; set; }
        public float Tp { get; set; }
        public string Tg { get; set; }
        public float Wt { get; set; }
        public float MaxMark { get; set; }
        public string Result { get; set; }
        public string Remarks { get; set; }
    }
}
