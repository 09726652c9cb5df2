namespace Allevik.Scoms.Shared.Components.Accordion
{
    /// <summary>
    /// Layout of an accordion: a row, a column, or a column of items edge to edge (flush).
    /// </summary>
    public enum AccordionDisplay
    {
        Horizontal,
        Vertical,
        Flush
    }
}
