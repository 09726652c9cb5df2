/*
 * Carries the student id and the new photo URL for a profile picture update.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Scoms;

public class DtoForStudentProfilePictureUpdate
{
    public int StudentId { get; set; }
    public string? PhotoUrl { get; set; }
}
