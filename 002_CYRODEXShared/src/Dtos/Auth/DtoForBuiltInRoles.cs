/*
 * A built-in role with its id, an optional Name and an OrgnTypes value.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForBuiltInRoles
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public OrgnTypes OrgnType { get; set; }
    }
}
