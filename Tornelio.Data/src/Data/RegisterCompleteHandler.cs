/*
 * Registration completion callback and its outcomes, including email in use, invalid email or
 * password, and invalid private server.
 */
namespace Tornelio.Data
{
    public delegate void RegisterCompleteHandler(RegisterResult result);
    public enum RegisterResult
    {
        Success,
        EmailInUse,
        InvalidEmail,
        InvalidPassword,
        UnknownError,
        InvalidPrivateServer
    }
}
