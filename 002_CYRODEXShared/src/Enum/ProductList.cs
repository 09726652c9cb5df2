/*
 * Products numbered 1 to 4; zero, the default, has no name.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ProductList
    {
        CYRODEX = 1,
        ScomsWeb = 2,
        ScomsMobile = 3,
        Office = 4
    }
}
