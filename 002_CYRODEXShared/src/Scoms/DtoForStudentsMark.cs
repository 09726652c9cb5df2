/*
 * Holds one student's marks for a subject: theory, practical and total marks, grade and grade
 * point, absent flags and codes for theory and practical, chance and publish flags, mark type and
 * grade system, and the student's profile.
 */
using System.ComponentModel.DataAnnotations;
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentsMark
{
    public int RecNo { get; set; }
    public short RollNo { get; set; }
    public int StudentId { get; set; }
    public string? RegNo { get; set; }
    public string? SymbolNo { get; set; }
    public string? ExamSymbolNo { get; set; }
    public string? SectionName { get; set; }
    public string? StudentName { get; set; }
    public float TheoryMark { get; set; }
    public float PracticalMark { get; set; }
    public float TotalMark { get; set; }
    /// <summary>
    /// MaxLength(2) limits Grade to two characters, such as A+, under DataAnnotations validation;
    /// assignment itself is not checked.
    /// </summary>
    [MaxLength(2)]
    public string? Grade { get; set; }
    public bool ThAbsent { get; set; }
    public bool PrAbsent { get; set; }
    public bool IsChance { get; set; } = false;
    public string? ThCode { get; set; }
    public string? PrCode { get; set; }
    public bool IsPublished { get; set; } = false;
    public DtoForStudentProfile StudentProfile { get; set; }
    public decimal Total { get; set; }
    public string MarkType { get; set; }
    public string GradeSystem { get; set; }
    public decimal GradePoint { get; set; }
}
