/*
 * Completion handler taking sender and args for the GenerateLoginTokenFB call.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void GenerateLoginTokenFBCompletedEventHandler(object sender, GenerateLoginTokenFBCompletedEventArgs args);
}
