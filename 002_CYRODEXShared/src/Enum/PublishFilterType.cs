/*
 * All is 0; Unpublished (2) and UnPublished (3) are distinct.
 */
namespace CYRODEX.Shared.Enum;

public enum PublishFilterType
{
    All = 0,
    Published = 1,
    Unpublished = 2,
    UnPublished = 3
}
