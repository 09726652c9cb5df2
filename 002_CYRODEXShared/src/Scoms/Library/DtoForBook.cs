namespace CYRODEX.Shared.Scoms.Library;

public class DtoForBook
{
    public int NameId { get; set; }
    public string Title { get; set; }
    public int CategoryId { get; set; }
    public int LanguageId { get; set; }
    public int SectorId { get; set; }
    public int SubSectorId { get; set; }
}
