/*
 * Meeting kinds, four with Description labels; no member holds 4 to 7, so RecurringFixedTime is 8.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Meeting;

public enum MeetingType
{
    [Description("Instant Meeting")]
    InstantMeeting = 1,
    [Description("Schedule Meeting")]
    ScheduledMeeting = 2,
    [Description("Recuring No Fixed Time")]
    RecurringNoFixedTime = 3,
    [Description("Recuring Fixed Time")]
    RecurringFixedTime = 8,
    PreRecordedVideo = 9
}
