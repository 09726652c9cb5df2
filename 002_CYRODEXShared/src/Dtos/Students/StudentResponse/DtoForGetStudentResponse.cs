/*
 * Full read model of one response to a new admission, adding a FullName to the stored fields.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.Students.StudentResponse
{
    public class DtoForGetStudentResponse
    {
        public Guid ResponseId { get; set; }
        public Guid NewAdmissionId { get; set; }
        public Guid OrgnaizationInfoID { get; set; }
        public string Subject { get; set; }
        public string ResponseBody { get; set; }
        public string? CommentBy { get; set; }
        public string? NepaliDate { get; set; }
        /// <summary>
        /// Non-nullable here, unlike the nullable ResponseDate on the create input.
        /// </summary>
        public DateTime ResponseDate { get; set; }
        public string FullName { get; set; }

    }
}
