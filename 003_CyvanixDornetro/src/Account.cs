/*
 * Holds an account's name, email and password as plain settable strings with no checks.
 */
namespace Cyvanix.Dornetro
{
    public class Account
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
