/*
 * Callback with a downloaded store image path and integer publication id.
 */
namespace Tornelio.Shared
{
    public delegate void MarketStoreImageDownloadComplete(string path, int publicationId);
}
