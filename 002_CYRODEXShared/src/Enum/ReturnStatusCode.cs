/*
 * Values equal HTTP status codes, so casting to int gives 200, 404 and so on.
 */
namespace CYRODEX.Shared.Enum
{
    public enum ReturnStatusCode
    {
        Ok = 200,
        Created = 201,
        NoContent = 204,
        BadRequest = 400,
        UnAuthorized = 401,
        NotFound = 404,
        InternalServerError = 500
    }
}
