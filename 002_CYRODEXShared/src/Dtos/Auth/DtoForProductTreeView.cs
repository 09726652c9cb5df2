/*
 * Wraps a list of DtoForApplicationMenus under the Applications property.
 */
namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForProductTreeView
{
    public List<DtoForApplicationMenus> Applications { get; set; }
}
