/*
 * Text styles Normal (0), Bold (1) and Italic (2); not a flags enum, so they don't combine.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum TextStyle
    {
        Normal,
        Bold,
        Italic
    }
}
