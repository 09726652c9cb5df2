/*
 * List row of a response: its id, its subject and its NepaliDate text.
 */
using System;



namespace CYRODEX.Shared.Dtos.Students.StudentResponse
{
    public class DtoForGetAllStudentResponse
    {
        public Guid ResponseId { get; set; }
        public string Subject { get; set; }
        public string NepaliDate { get; set; }
    }
}
