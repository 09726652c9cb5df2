namespace CYRODEX.Shared.Dtos.Auth;

public class DtoForProductTreeView
{
    public string Applications { get; set; }
}
