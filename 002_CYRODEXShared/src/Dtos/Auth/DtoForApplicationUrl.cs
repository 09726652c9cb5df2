/*
 * Pairs an application's id with its Url, a Name and a Status flag.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForApplicationUrl
    {
        public Guid ApplicationId { get; set; }
        public string Url { get; set; }
        public bool Status { get; set; }
        public string Name { get; set; }
    }
}
