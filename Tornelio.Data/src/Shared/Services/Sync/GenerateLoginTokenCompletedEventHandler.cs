/*
 * Completion handler taking sender and args for generating a login token.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void GenerateLoginTokenCompletedEventHandler(object sender, GenerateLoginTokenCompletedEventArgs args);
}
