/*
 * Shapes a result payload. ResultDto wraps a list of ResultData under the JSON key data. Each
 * ResultData holds one student's identity, exam summary, attendance and physical details, and its
 * DetailData lists one ResultDetailData per subject. Both collections start empty, so an object
 * that is built, or deserialized without those keys, still yields empty lists. Only Data carries
 * an explicit JSON name; every other property binds by whatever naming the serializer applies.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Allevik.Scoms.Shared.Dtos
{
    /// <summary>
    /// Reference fields are nullable strings, so missing values arrive as null. Numeric fields
    /// default to zero when absent, and that zero cannot be told apart from a real zero score or
    /// rank.
    /// </summary>
    public class ResultData
    {
        public int StudentId { get; set; }
        public string? Name { get; set; }
        public string? ClassName { get; set; }
        public string? SectionName { get; set; }
        public int RollNo { get; set; }
        public string? Dob { get; set; }
        public string? DobAd { get; set; }
        public string? RegistrationNo { get; set; }
        public string? BoardRegistrationNo { get; set; }
        public string? BoardSymbolNo { get; set; }
        public string? ExamSymbolNo { get; set; }
        public string? ProfilePicture { get; set; }
        public string? ExamType { get; set; }
        public double TotalMarks { get; set; }
        public double Percentage { get; set; }
        /// <summary>
        /// Rank_Class and Rank_Sec keep their underscores, unlike RankClass and RankSec in
        /// MarkLedgerDetail, so the two types do not line up by property name.
        /// </summary>
        public int Rank_Class { get; set; }
        public int Rank_Sec { get; set; }
        public double Gpa { get; set; }
        public string? Result { get; set; }
        public int FailCount { get; set; }
        public int Ngcount { get; set; }
        public string? GradeRemark { get; set; }
        public string? MarkRemark { get; set; }
        public string? IssueDate { get; set; }
        public string? IssueDateAd { get; set; }
        /// <summary>
        /// IsOptional is a string here but a bool on ResultDetailData, so the student level value
        /// and the subject level value need separate handling.
        /// </summary>
        public string? IsOptional { get; set; }
        public string? BsYear { get; set; }
        public string? AdYear { get; set; }
        public string? UserName { get; set; }
        public int Sdays { get; set; }   // School days
        public int Pdays { get; set; }   // Present days
        public string? EmisNo { get; set; }
        /// <summary>
        /// Height and Weight are decimals, while every mark, percentage and GPA in this file is a
        /// double.
        /// </summary>
        public decimal Height { get; set; }
        public decimal Weight { get; set; }
        public string? ClassCode { get; set; }
        public string? FatherName { get; set; }
        public string? MotherName { get; set; }
        public string? HouseName { get; set; } 
        /// <summary>
        /// Target-typed new gives each student an empty subject list by default.
        /// </summary>
        public List<ResultDetailData> DetailData { get; set; } = new();
    }

    /// <summary>
    /// Holds one subject's result for a student: the subject limits, the theory and practical code,
    /// FM, PM and Cr values, the flags, eight numbered mark groups, and then unsuffixed totals,
    /// result, remarks and division.
    /// </summary>
    public class ResultDetailData
    {
        public int SubjectId { get; set; }
        public string? SubjectName { get; set; }
        public double FullMark { get; set; }
        public double PassMark { get; set; }
        public string? ThCode { get; set; }
        public double ThFM { get; set; }
        public double ThPM { get; set; }
        public double ThCr { get; set; }
        public string? PrCode { get; set; }
        public double PrFM { get; set; }
        public double PrPM { get; set; }
        public double PrCr { get; set; }
        public double CreditHour { get; set; }
        /// <summary>
        /// These six flags are plain bools, so a value missing from input reads as false rather
        /// than unknown.
        /// </summary>
        public bool IsGrade { get; set; }
        public bool IsExtra { get; set; }
        public bool IsOptional { get; set; }
        public bool ThAbsent { get; set; }
        public bool PrAbsent { get; set; }
        public bool IsChance { get; set; }
        /// <summary>
        /// Fields from here through Total_8 repeat one group of ten fields for slots 1 to 8: Th,
        /// ThP, ThG, Pr, PrP, PrG, G, TP, TG and Total, each ending in the slot number. Adding a
        /// slot means adding all ten fields with the new suffix. A slot that is never filled keeps
        /// zeros and nulls, so its numbers alone do not show whether it was used.
        /// </summary>
        public double Th_1 { get; set; }
        public double ThP_1 { get; set; }
        public string? ThG_1 { get; set; }
        public double Pr_1 { get; set; }
        public double PrP_1 { get; set; }
        public string? PrG_1 { get; set; }
        public string? G_1 { get; set; }
        public double TP_1 { get; set; }
        public string? TG_1 { get; set; }
        public double Total_1 { get; set; }
        /// <summary>
        /// Slot 2 begins here and follows the same ten field order as slot 1. The same order holds
        /// for every later slot.
        /// </summary>
        public double Th_2 { get; set; }
        public double ThP_2 { get; set; }
        public string? ThG_2 { get; set; }
        public double Pr_2 { get; set; }
        public double PrP_2 { get; set; }
        public string? PrG_2 { get; set; }
        public string? G_2 { get; set; }
        public double TP_2 { get; set; }
        public string? TG_2 { get; set; }
        public double Total_2 { get; set; }
        public double Th_3 { get; set; }
        public double ThP_3 { get; set; }
        public string? ThG_3 { get; set; }
        public double Pr_3 { get; set; }
        public double PrP_3 { get; set; }
        public string? PrG_3 { get; set; }
        public string? G_3 { get; set; }
        public double TP_3 { get; set; }
        public string? TG_3 { get; set; }
        public double Total_3 { get; set; }
        public double Th_4 { get; set; }
        public double ThP_4 { get; set; }
        public string? ThG_4 { get; set; }
        public double Pr_4 { get; set; }
        public double PrP_4 { get; set; }
        public string? PrG_4 { get; set; }
        public string? G_4 { get; set; }
        public double TP_4 { get; set; }
        public string? TG_4 { get; set; }
        public double Total_4 { get; set; }
        public double Th_5 { get; set; }
        public double ThP_5 { get; set; }
        public string? ThG_5 { get; set; }
        public double Pr_5 { get; set; }
        public double PrP_5 { get; set; }
        public string? PrG_5 { get; set; }
        public string? G_5 { get; set; }
        public double TP_5 { get; set; }
        public string? TG_5 { get; set; }
        public double Total_5 { get; set; }
        public double Th_6 { get; set; }
        public double ThP_6 { get; set; }
        public string? ThG_6 { get; set; }
        public double Pr_6 { get; set; }
        public double PrP_6 { get; set; }
        public string? PrG_6 { get; set; }
        public string? G_6 { get; set; }
        public double TP_6 { get; set; }
        public string? TG_6 { get; set; }
        public double Total_6 { get; set; }
        public double Th_7 { get; set; }
        public double ThP_7 { get; set; }
        public string? ThG_7 { get; set; }
        public double Pr_7 { get; set; }
        public double PrP_7 { get; set; }
        public string? PrG_7 { get; set; }
        public string? G_7 { get; set; }
        public double TP_7 { get; set; }
        public string? TG_7 { get; set; }
        public double Total_7 { get; set; }
        public double Th_8 { get; set; }
        public double ThP_8 { get; set; }
        public string? ThG_8 { get; set; }
        public double Pr_8 { get; set; }
        public double PrP_8 { get; set; }
        public string? PrG_8 { get; set; }
        public string? G_8 { get; set; }
        public double TP_8 { get; set; }
        public string? TG_8 { get; set; }
        public double Total_8 { get; set; }
        /// <summary>
        /// TotalTh, TotalPr, Total, ThP, ThG, PrP, PrG, TP and TG reuse the slot names without a
        /// number. Nothing in this class computes them from the slots, so whoever fills the object
        /// must keep them consistent.
        /// </summary>
        public double TotalTh { get; set; }
        public double TotalPr { get; set; }
        public double Total { get; set; }
        public double ThP { get; set; }
        public string? ThG { get; set; }
        public double PrP { get; set; }
        public string? PrG { get; set; }
        public double TP { get; set; }
        public string? TG { get; set; }
        public double MaxMark { get; set; }
        public string? Result { get; set; }
        public string? Remarks { get; set; }
        public string? Division { get; set; }
    }
    /// <summary>
    /// This is the outer envelope for the result list. Its Data property reads the lowercase key
    /// data, so input that uses another spelling leaves the list empty under default options.
    /// </summary>
    public class ResultDto
    {
        [JsonPropertyName("data")]
        public List<ResultData> Data { get; set; } = new();
    }
}
