/*
 * Named student group scoped to one organization by OrgnId.
 */
using System;

namespace CYRODEX.Shared.Dtos.Students.StudentInfo
{
    public class DtoForGroups
    {
        public Guid Id { get; set; }
        public Guid OrgnId { get; set; }
        public string GroupName { get; set; } = null!;
    }
}
