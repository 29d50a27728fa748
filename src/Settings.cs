/*
 * Holds the account username and password and the user key that a TaasService is built with.
 */
namespace Caldelor.Terminology
{
    public class Settings
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
    }
}
