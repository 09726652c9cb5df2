/*
 * Page setups numbered 1 to 7; orientation also appears as 5 and 6.
 */
namespace CYRODEX.Shared.Enum;

public enum PaperSize
{
    A4 = 1,
    A5 = 2,
    Letter = 3,
    Custom = 4,
    Landscape = 5,
    Portrait = 6,
    SquareSheetPaper216mm = 7
}
