/*
 * A catalog title entry keyed by NameId, with category, language, sector and sub-sector ids and
 * names, and counts of total, available and unavailable copies.
 */
namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBook
{
    public int NameId { get; set; }
    public string Title { get; set; }
    public string BookClass { get; set; }
    public string BookDescription { get; set; }
    public int CategoryId { get; set; }
    public int LanguageId { get; set; }
    public int SectorId { get; set; }
    public int SubSectorId { get; set; }
    public string CategoryName { get; set; }
    public string LanguageName { get; set; }
    public string SectorName { get; set; }
    public string SubSectorName { get; set; }
    /// <summary>
    /// The three counts are stored separately, and nothing here keeps available plus unavailable
    /// equal to total.
    /// </summary>
    public int TotalAvailableCopies { get; set; }
    public int TotalCopies { get; set; }
    public int TotalUnavailableCopies { get; set; }
}
