/*
 * Input that sets one student detail's Status flag, with a Reasons text and an optional UpdatedBy.
 */
using System;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForStatusUpdate
    {
        public Guid SDetailId { get; set; }
        public Guid OrgnId { get; set; }
        public  bool Status { get; set; }
        public string Reasons { get; set; } = null!;
        public string? UpdatedBy { get; set; }
    }
}
