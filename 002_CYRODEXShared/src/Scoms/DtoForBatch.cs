/*
 * Holds one batch record's id, name and description, plus the ids of the creating and updating
 * users.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForBatch
{
    public int Id { get; set; }
    public string Batch { get; set; }
    public string Description { get; set; }
    public int CreatedBy { get; set; }
    public int UpdatedBy { get; set; }
}
