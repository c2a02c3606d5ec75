/*
 * Login credentials, with the email and the password held as plain strings.
 */
namespace Pelsaza.Organizer.Models
{
    public class User
    {
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
