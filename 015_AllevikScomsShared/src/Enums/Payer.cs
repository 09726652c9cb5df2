/*
 * Who pays: Father, Mother, Student or Others, numbered 0 to 3.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum Payer
    {
        Father,
        Mother,
        Student,
        Others
    }
}
