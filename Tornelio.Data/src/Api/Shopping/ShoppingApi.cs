/*
 * Builds shopping-list sync requests from stored settings tokens and local list data, and sends
 * each one through ApiHelper.Execute to a shopping action on SynchronizationManager.ServerDomain.
 * HasUpdates reads the current shopping list itself, while GetShoppingAisles, GetShoppingItems and
 * UpdateShoppingItems work only from their arguments and the settings. Each method returns the
 * typed response straight from Execute, and none of them catches exceptions, so failures surface
 * to the caller.
 */
using System.Collections.Generic;
using Tornelio.Data;
using static Tornelio.Shared.UserSettings;

namespace Tornelio.Api.Shopping
{
    public static class ShoppingApi
    {
        /// <summary>
        /// Sends the stored aisle and parser tokens with the current list's server id and list
        /// token, so the server can compare all of them in one call.
        /// </summary>
        public static HasUpdatesResponse HasUpdates(string userToken)
        {
            var request = new HasUpdatesRequest();
            request.AisleToken = Settings.ShoppingAisleSynchronizationToken;

            var list = RecipeDataContext.Instance.CurrentShoppingList();
            // A RemoteId of zero or below leaves ServerListId at its default instead of sending a
            // non-positive id.
            if (list.RemoteId > 0)
                request.ServerListId = list.RemoteId;
            // Null or empty list tokens are not sent, so ListToken keeps its default.
            if (!string.IsNullOrEmpty(list.SynchronizationToken))
                request.ListToken = list.SynchronizationToken;
            request.ParserToken = Settings.ShoppingParserSynchronizationToken;

            request.UserToken = userToken;
            return ApiHelper.Execute<HasUpdatesResponse>(
                SynchronizationManager.ServerDomain, "shopping", "hasupdates", 1, request);
        }

        /// <summary>
        /// Requests aisles against the stored aisle token; count is passed to the server unchecked.
        /// </summary>
        public static GetAislesResponse GetShoppingAisles(string userToken, int count)
        {
            var request = new GetAislesRequest();
            request.AisleToken = Settings.ShoppingAisleSynchronizationToken;
            request.Count = count;

            request.UserToken = userToken;
            return ApiHelper.Execute<GetAislesResponse>(
                SynchronizationManager.ServerDomain, "shopping", "getshoppinglistaisles", 1, request);
        }

        /// <summary>
        /// Unlike HasUpdates, the list token comes from the caller rather than from the current
        /// list.
        /// </summary>
        public static GetShoppingListResponse GetShoppingItems(string userToken, string listToken, int count)
        {
            var request = new GetShoppingListRequest();
            request.Count = count;
            request.ListToken = listToken;

            request.UserToken = userToken;
            return ApiHelper.Execute<GetShoppingListResponse>(
                SynchronizationManager.ServerDomain, "shopping", "getshoppinglistitems", 1, request);
        }

        /// <summary>
        /// Maps each modified item to one ShoppingListItemSync; an empty item list still sends a
        /// request carrying only the list's creation time and, if positive, its server id.
        /// </summary>
        public static UpdateShoppingListResponse UpdateShoppingItems(string userToken,
            ShoppingList list, List<ShoppingListItem> modifiedItems)
        {
            var request = new UpdateShoppingListRequest();
            request.UserToken = userToken;

            request.ListCreatedUTC = list.CreatedUTC;
            if (list.RemoteId > 0)
                request.ShoppingListServerId = list.RemoteId;

            foreach (var item in modifiedItems)
            {
                var itemSync = new ShoppingListItemSync();

                // A positive client id only signals that a link exists; the server id is read from
                // the linked object, which therefore must be loaded or this line throws. The
                // ingredient, recipe and schedule links below follow the same rule.
                if (item.AisleClientId > 0)
                    itemSync.AisleServerId = item.ShoppingListAisle.RemoteId;
                itemSync.BlockMerge = item.BlockMerge;
                    
                itemSync.ClientCreated = item.Created;
                    
                itemSync.ClientId = item.Id;
                    
                itemSync.ClientLastModified = item.LastModified;
                    
                itemSync.Complete = item.Complete;
                itemSync.Complete2 = item.Complete2;
                    
                // Locally deleted items are still sent, flagged through Delete.
                itemSync.Delete = item.DeletedLocally;
                    
                itemSync.DisplayOrder = item.DisplayOrder;
                    
                // Optional ids of zero or below are skipped so the sync field keeps its default.
                if (item.GroupId > 0)
                    itemSync.GroupId = item.GroupId;
                    
                if (item.IngredientClientId > 0)
                    itemSync.IngredientServerId = item.Ingredient.RemoteId;
                    
                if (item.ManualParserIngredientVariationId > 0)
                    itemSync.ManualParserIngredientVariationId = item.ManualParserIngredientVariationId;
                if (item.ManualParserMeasurementId > 0)
                    itemSync.ManualParserMeasurementId = item.ManualParserMeasurementId;
                    
                itemSync.MergedDisplayOrder = item.MergedDisplayOrder;
                    
                itemSync.Multiplier = item.Multiplier;
                itemSync.Multiplier2 = item.Multiplier2;
                    
                itemSync.Quantity = item.Quantity;
                itemSync.Quantity2= item.Quantity2;
                    
                if (item.RecipeClientId > 0)
                    itemSync.RecipeServerId = item.Recipe.RemoteId;
                    
                if (item.ScheduleClientId > 0)
                    itemSync.ScheduleServerId = item.CookingSchedule.RemoteId;
                    
                // Server timestamps are sent as stored locally, alongside the client ones set
                // above.
                itemSync.ServerCreated = item.ServerCreated;
                    
                // ServerId is only set for items that already have a positive remote id.
                if (item.RemoteId > 0)
                    itemSync.ServerId = item.RemoteId;
                    
                itemSync.ServerLastModified = item.ServerLastModified;
                    
                itemSync.Text = item.Text;

                request.Items.Add(itemSync);
            }

            return ApiHelper.Execute<UpdateShoppingListResponse>(SynchronizationManager.ServerDomain,
                "shopping", "updateshoppinglistitems", 1, request);
        }
    }
}
