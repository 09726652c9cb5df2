/*
 * Input for posting a response to a new admission, with a required subject and a body of up to
 * 1000 characters.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.Students.StudentResponse
{
    public class DtoForCreateStudentResponse
    {
        public Guid ResponseId { get; set; }
        public Guid NewAdmissionId { get; set; }
        public Guid OrgnaizationInfoID { get; set; }
        [Required]
        public string Subject { get; set; }
        [StringLength(1000), Required, Display(Name = "Response Body")]
        public string ResponseBody { get; set; }
        public string? CommentBy { get; set; }
        public string? NepaliDate { get; set; }
        /// <summary>
        /// Nullable, so a request may omit the timestamp; DataType only hints at how it is shown.
        /// </summary>
        [DataType(DataType.DateTime)]
        public DateTime? ResponseDate { get; set; }

    }
}
