/*
 * Form review states 1 to 4; only UnderReview has a Display label.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum;

public enum FormStatus
{
    Submited = 1,
    [Display(Name = "Under Review")]
    UnderReview = 2,
    Accepted = 3,
    Rejected = 4
}
