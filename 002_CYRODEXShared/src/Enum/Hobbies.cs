/*
 * Hobbies with None as 0 and the rest from 1 to 19.
 */
namespace CYRODEX.Shared.Enum;

public enum Hobbies
{
    None = 0,
    Acting = 1,
    Agriculture = 2,
    Arts = 3,
    Dancing = 4,
    Drawing = 5,
    Gardening = 6,
    Electronics = 7,
    Hiking = 8,
    Learning = 9,
    Modeling = 10,
    Music = 11,
    Painting = 12,
    Photography = 13,
    Reading = 14,
    Sports = 15,
    Swimming = 16,
    /// <summary>
    /// No member holds 17, so a stored 17 has no name.
    /// </summary>
    Volunteering = 18,
    Writing = 19
}
