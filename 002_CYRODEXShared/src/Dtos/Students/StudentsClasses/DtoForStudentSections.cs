/*
 * Section of a class within one organization. It requires a ClassId and a SectionName, and an
 * empty or whitespace name fails Required.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.Students.StudentsClasses
{
    public class DtoForStudentSections
    {
        public Guid Id { get; set; }
        public Guid OrgnId { get; set; }
        [Required]
        public Guid ClassId { get; set; }
        [Required]
        public string SectionName { get; set; } = null!;
        public string? Description { get; set; }
        public bool Status { get; set; }
    }
}
