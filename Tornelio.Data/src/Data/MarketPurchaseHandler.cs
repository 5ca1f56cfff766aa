/*
 * Purchase callback carrying the outcome and the publication id; Pending and AlreadyPurchased are
 * separate from Success.
 */
namespace Tornelio.Data
{
    public delegate void MarketPurchaseHandler(MarketResult result, int publicationId);
    public enum MarketResult
    {
        Success,
        Pending,
        AlreadyPurchased,
        LoginError,
        UnknownError
    }
}
