/*
 * Values are character codes: Landscape is 'l' (108), Portrait 'p' (112).
 */
namespace CYRODEX.Shared.Enum;

public enum PageOrientation
{
    Landscape = 'l',
    Portrait = 'p'
}
