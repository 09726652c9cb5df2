/*
 * Filters a staff grid by office and job status and carries the grid columns, which start as an
 * empty list.
 */
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared.Components.Grid;

namespace Allevik.Scoms.Shared.Dtos
{
    public class StaffGridFilterDto
    {
        public short OfficeId { get; set; }
        public JobStatus JobStatus { get; set; }
        public List<GridColumn> Columns { get; set; } = new List<GridColumn>();
    }
}
