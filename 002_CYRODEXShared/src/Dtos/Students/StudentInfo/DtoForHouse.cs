/*
 * Named house scoped to one organization by OrgnId, with an on/off HStatus flag.
 */
using System;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForHouse
    {
        public Guid Id { get; set; }
        public Guid OrgnId { get; set; }
        public string HouseName { get; set; } = null!;

        public bool HStatus { get; set; }
    }
}
