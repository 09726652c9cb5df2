namespace CYRODEX.Shared.Scoms;

public class DtoForMoveSubjectMark
{
}
