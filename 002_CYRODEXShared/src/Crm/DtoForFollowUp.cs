/*
 * Declares an empty class; its instances hold no fields.
 */
namespace CYRODEX.Shared.Crm;

public class DtoForFollowUp
{
}
