/*
 * Forgot-password completion uses AsyncCompletedEventArgs: error and cancel state, no result.
 */
using System.ComponentModel;

namespace Tornelio.Shared.Services.Sync
{
    public delegate void SendForgotPasswordCompletedEventHandler(object sender, AsyncCompletedEventArgs args);
}
