/*
 * Records an award given to an employee, by AwardId, with a description and the AwardedDate; it
 * carries no validation attributes.
 */
using CYRODEX.Shared.Enum;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Dtos.Employees
{
    public class DtoForEmplyeesAward
    {
        public Guid EAId { get; set; }
        public Guid EmployeeId { get; set; }
        public Guid OrgnId { get; set; }
        public Guid AwardId { get; set; }
        public string Description { get; set; }
        public DateTime AwardedDate { get; set; }
    }
}
