/*
 * Sync has-updates completion handler, distinct by namespace from the shopping one.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void HasUpdatesCompletedEventHandler(object sender, HasUpdatesCompletedEventArgs args);
}
