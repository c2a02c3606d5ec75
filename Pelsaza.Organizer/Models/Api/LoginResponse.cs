/*
 * Holds the token string read from a login reply.
 */
namespace Pelsaza.Organizer.Models.Api
{
    public class LoginResponse
    {
        public string Token { get; set; }
    }
}
