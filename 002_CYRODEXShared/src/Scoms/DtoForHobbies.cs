namespace CYRODEX.Shared.Scoms;

public class DtoForHobbies
{
}
