/*
 * Certificate kinds 1 to 5, each with a Description giving its printed title.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum CertificateType
    {
        [Description("Character Certificate")]
        Character = 1,
        [Description("Transfer Certificate")]
        Transfer = 2,
        [Description("Migration Certificate")]
        Migration = 3,
        [Description("DOB Verification")]
        DobVerify = 4,
        /// <summary>
        /// CharacterTransfer is a separate value, 5; the enum is not a flags set.
        /// </summary>
        [Description("Character/Transfer Certificate")]
        CharacterTransfer = 5,
    }
}
