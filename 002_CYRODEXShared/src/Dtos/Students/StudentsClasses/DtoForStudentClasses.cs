/*
 * Class record within one organization; the Display names set the labels used in forms and
 * validation messages.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Students.StudentsClasses
{
    public class DtoForStudentClasses
    {
        public Guid Id { get; set; }
        public Guid OrgnId { get; set; }
        [Required, Display(Name = "Class Name")]
        public string ClassName { get; set; } = null!;
        [Display(Name = "Status")]
        public bool IsActive { get; set; }
    }
}
