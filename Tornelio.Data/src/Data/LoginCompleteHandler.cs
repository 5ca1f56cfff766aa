/*
 * Login completion callback and its outcomes, from success through lockout, unknown email, wrong
 * password and invalid private server.
 */
namespace Tornelio.Data
{
    public delegate void LoginCompleteHandler(LoginResult result);
    public enum LoginResult
    {
        Success,
        AccountLocked,
        UnknownError,
        UnknownEmail,
        IncorrectPassword,
        InvalidPrivateServer
    }
}
