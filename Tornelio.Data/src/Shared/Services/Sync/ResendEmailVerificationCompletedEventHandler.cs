/*
 * Resend-verification completion uses AsyncCompletedEventArgs: error and cancel state, no result.
 */
using System.ComponentModel;

namespace Tornelio.Shared.Services.Sync
{
    public delegate void ResendEmailVerificationCompletedEventHandler(object sender, AsyncCompletedEventArgs args);
}
