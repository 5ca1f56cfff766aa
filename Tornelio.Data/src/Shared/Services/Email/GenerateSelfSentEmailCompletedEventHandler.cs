/*
 * Completion handler taking sender and args for self-sent email generation.
 */
namespace Tornelio.Shared.Services.Email
{
    public delegate void GenerateSelfSentEmailCompletedEventHandler(object sender, GenerateSelfSentEmailCompletedEventArgs args);
}
