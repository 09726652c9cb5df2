/*
 * Names the student of one new admission in an organization, with the same FeedbackResponse flag
 * that the create-feedback input has.
 */
using System;


namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForGetStudentInfoForFeedbak
    {
        public Guid NewAdmissionId { get; set; }
        public Guid OrgnaizationInfoID { get; set; }
        public string FirstName { get; set; } = null!;
        public string LastName { get; set; } = null!;
        public bool FeedbackResponse { get; set; }
    }
}
