/*
 * Describes one category with an optional description and a nullable active flag.
 */
using CYRODEX.Shared.Tenant;
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.ScomsInventory
{
    public class DtoForCategory : ClientTenant
    {
        public int CategoryId { get; set; }
        public string? CategoryName { get; set; }
        /// <summary>
        /// Data-annotation validation rejects descriptions longer than 500 characters.
        /// </summary>
        [StringLength(500)]
        public string? Descriptions { get; set; }

        public bool? IsActive { get; set; }

    }
}
