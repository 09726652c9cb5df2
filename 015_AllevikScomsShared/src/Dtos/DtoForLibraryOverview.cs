namespace CYRODEX.Shared.Scoms.Library;
/// <summary>
/// Class DtoForLibraryOverview.
/// </summary>
public class DtoForLibraryOverview
{
    /// <summary>
    /// Gets or sets the book count.
    /// </summary>
    /// <value>The book count.</value>
    public int BookCount { get; set; }

    /// <summary>
    /// Gets or sets the individual book count.
    /// </summary>
    /// <value>The individual book count.</value>
    public int IndividualBookCount { get; set; }

    /// <summary>
    /// Gets or sets the author count.
    /// </summary>
    /// <value>The author count.</value>
    public int AuthorCount { get; set; }

    /// <summary>
    /// Gets or sets the publisher count.
    /// </summary>
    /// <value>The publisher count.</value>
    public int PublisherCount { get; set; }

    /// <summary>
    /// Gets or sets the language count.
    /// </summary>
    /// <value>The language count.</value>
    public int LanguageCount { get; set; }

    /// <summary>
    /// Gets or sets the category count.
    /// </summary>
    /// <value>The category count.</value>
    public int CategoryCount { get; set; }

    /// <summary>
    /// Gets or sets the sector count.
    /// </summary>
    /// <value>The sector count.</value>
    public int SectorCount { get; set; }

    /// <summary>
    /// Gets or sets the sub sector count.
    /// </summary>
    /// <value>The sub sector count.</value>
    public int SubSectorCount { get; set; }

    /// <summary>
    /// Gets or sets the editor count.
    /// </summary>
    /// <value>The editor count.</value>
    public int EditorCount { get; set; }

    /// <summary>
    /// Gets or sets the book issued count.
    /// </summary>
    /// <value>The book issued count.</value>
    public int BookIssuedCount { get; set; }

    /// <summary>
    /// Gets or sets the book on loan count.
    /// </summary>
    /// <value>The book on loan count.</value>
    public int BookOnLoanCount { get; set; }

    /// <summary>
    /// Gets or sets the available books count.
    /// </summary>
    /// <value>The available books count.</value>
    public int AvailableBooksCount { get; set; }
}
