namespace CYRODEX.Shared.Meeting;

public class DtoForEndMeeting
{
}
