/*
 * Input for recording feedback on one new admission for one organization, with data-annotation
 * rules on its required fields.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForCreateStudentFeedback
    {
        public Guid FeedbackId { get; set; }
        [Required]
        public Guid NewAdmissionId { get; set; }
        [Required]
        public Guid OrgnaizationInfoID { get; set; }
        /// <summary>
        /// Up to 1500 characters; MultilineText only hints at a multi-line editor and adds no
        /// check.
        /// </summary>
        [Required, StringLength(1500), DataType(DataType.MultilineText)]
        public string FeedbackDescription { get; set; } = null!;
        public bool FeedbackResponse { get; set; }
        public bool IsActive { get; set; }
    }
}
