/*
 * Synchronization callbacks and enums: handlers for start, progress and completion, the kinds of
 * data that are synced, the result codes a sync can end with, and the stages it passes through.
 * Progress reports pair the current stage with a count of updated items, while completion reports
 * only the result.
 */
namespace Tornelio.Data
{
    public delegate void SynchronizationCompleteHandler(SynchronizationResult result);
    public enum SynchronizationDataType
    {
        None,
        Recipes,
        RecipeImages,
        Menus,
        CookingSchedule,
        ShoppingList,
        MarketPurchases
    }
    public enum SynchronizationResult
    {
        Success,
        NoUpdates,
        NoConnection,
        UnknownError,
        InvalidCredentials,
        AccountInactive,
        Cancelled,
        InvalidPrivateServer
    }
    public delegate void SynchronizationStartedHandler();
    public enum SynchronizationState
    {
        Login,
        CheckForUpdates,
        Updating,
        UpdatingServer,
        Complete
    }
    public delegate void SynchronizationStatusChangedHandler(SynchronizationState state, int updatedItems);
}
