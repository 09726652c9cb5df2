namespace CYRODEX.UI.Components.Enums
{
    /// <summary>
    /// Linear is 0, so an unset value means linear.
    /// </summary>
    public enum GradientType
    {
        /// <summary>
        /// Linear gradient from one color to another
        /// </summary>
        Linear,

        /// <summary>
        /// Radial gradient from a center color to a specified outer color
        /// </summary>
        Radial,
    }
}
