/*
 * Holds a user name and a password, both empty by default.
 */
namespace RENVIREL.Models
{
    public class LoginRequest
    {
        public string Password { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
    }
}
