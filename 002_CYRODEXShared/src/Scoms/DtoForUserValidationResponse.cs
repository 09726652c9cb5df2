/*
 * Declares no members, so it serializes as an empty object.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForUserValidationResponse
{
}
