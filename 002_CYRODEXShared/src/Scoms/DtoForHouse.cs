/*
 * House entry whose nullable Id keeps a missing id distinct from 0.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForHouse
{
    public int? Id { get; set; }
    public string HouseName { get; set; }
    public bool IsActive { get; set; }
}
