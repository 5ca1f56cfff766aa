/*
 * Completion handler taking sender and args for site-specific self-sent email.
 */
namespace Tornelio.Shared.Services.Email
{
    public delegate void GenerateSelfSentEmailForSiteCompletedEventHandler(object sender, GenerateSelfSentEmailForSiteCompletedEventArgs args);
}
