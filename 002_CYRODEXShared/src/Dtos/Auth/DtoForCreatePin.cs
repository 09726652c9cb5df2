/*
 * Request to set a user's Pin, with a RefreshToken and a flag that turns PIN validation on or off.
 */
namespace CYRODEX.Shared.Dtos.Auth
{
    public class DtoForCreatePin
    {
        public string UserId { get; set; }
        public string Pin { get; set; }
        public string RefreshToken { get; set; }
        public bool EnablePinValidation { get; set; }
    }
}
