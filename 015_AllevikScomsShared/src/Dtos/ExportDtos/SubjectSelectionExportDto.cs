/*
 * Holds one export row per student for subject selection, with section, roll number, optional
 * status and the existing subjects as a single string.
 */
using System.ComponentModel.DataAnnotations;

namespace Allevik.Scoms.Shared.Dtos.ExportDtos
{
    public class SubjectSelectionExportDto
    {
        public int StudentId { get; set; }
        public string StudentName { get; set; }
        public string SectionName { get; set; }
        public int RollNo { get; set; }
        public string OptionalStatus { get; set; }
        public string ExistingSubjects { get; set; }
    }
}
