/*
 * Callback with a downloaded image path and its string purchase id.
 */
namespace Tornelio.Shared
{
    public delegate void MarketPurchaseImageDownloadComplete(string path, string purchaseId);
}
