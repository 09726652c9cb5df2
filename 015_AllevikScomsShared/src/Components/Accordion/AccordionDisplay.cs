namespace Allevik.Scoms.Shared.Components.Accordion
{
    /// <summary>
    /// Layout direction for an accordion.
    /// </summary>
    public enum AccordionDisplay
    {
        Horizontal,
        Vertical
    }
}
