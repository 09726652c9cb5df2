/*
 * Id and description text of one feedback entry, without the admission or organization ids.
 */
using System;
using System.ComponentModel.DataAnnotations;


namespace CYRODEX.Shared.Dtos.Students.NewAdmission
{
    public class DtoForGetStudentfeedbackOrganizationwise
    {
        public Guid FeedbackId { get; set; }
        public string FeedbackDescription { get; set; } = null!;

    }
}
