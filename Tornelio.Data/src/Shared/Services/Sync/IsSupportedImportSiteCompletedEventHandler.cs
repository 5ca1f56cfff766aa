/*
 * Completion handler taking sender and args for checking whether an import site is supported.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void IsSupportedImportSiteCompletedEventHandler(object sender, IsSupportedImportSiteCompletedEventArgs args);
}
