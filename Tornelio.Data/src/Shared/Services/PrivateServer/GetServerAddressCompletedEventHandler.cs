/*
 * Completion handler taking sender and args for a private server address lookup.
 */
namespace Tornelio.Shared.Services.PrivateServer
{
    public delegate void GetServerAddressCompletedEventHandler(object sender, GetServerAddressCompletedEventArgs args);
}
