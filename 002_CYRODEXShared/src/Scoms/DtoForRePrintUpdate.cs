/*
 * Carries the keys, user ids, print count and intimation type that a reprint update sends as one
 * payload.
 */
using CYRODEX.Shared.Enum;

namespace CYRODEX.Shared.Scoms;

public class DtoForRePrintUpdate
{
    public int StudentId { get; set; }
    public int MasterId { get; set; }
    
    // DateTime
    public string DateTime { get; set; }
    
    public int UserId { get; set; }
    public int PUserId { get; set; }
    public short PCount { get; set; }
    
    public IntimationType IntimationType { get; set; }
}
