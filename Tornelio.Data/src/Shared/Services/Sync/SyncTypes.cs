/*
 * The values that SyncManager sends and receives, mapped by XmlSerializer to elements of the
 * service's namespace: each property is an element of its own name, in the order written here.
 * A nullable property that is null goes out as a nil element, and an array as a container element
 * holding one element per item, named after the item's type. Ids named ClientId are the rows of
 * the local database; ids named ServerId, and the ids of linked items, are the server's.
 */
namespace Tornelio.Shared.Services.Sync {
    using System;
    using System.Xml.Serialization;

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public enum LoginTokenStatus {
        Success,
        UnknownEmail,
        IncorrectPassword,
        AccountNotActivated,
        UnknownError,
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public enum RegisterUserStatus {
        Success,
        EmailInUse,
        InvalidEmailAddress,
        InvalidPassword,
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class LoginTokenResult {
        public LoginTokenStatus Status { get; set; }
        public string Token { get; set; }
        public string Email { get; set; }
        public int Flag { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class RegisterUserResult {
        public RegisterUserStatus Status { get; set; }
    }

    /// <summary>
    /// The counts are of the items changed since the three synchronization tokens sent.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class HasUpdatesResult {
        public bool HasUpdates { get; set; }
        public int RecipeCount { get; set; }
        public int MenuCount { get; set; }
        public int ScheduleCount { get; set; }
    }

    /// <summary>
    /// A page of changes after the synchronization token sent; the token returned follows its last
    /// item. An empty page means there is nothing more.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class GenericItemsResultOfRecipeSync {
        public RecipeSync[] Items { get; set; }
        public string SynchronizationToken { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class GenericItemsResultOfRelatedRecipeSync {
        public RelatedRecipeSync[] Items { get; set; }
        public string SynchronizationToken { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class GenericItemsResultOfMenuSync {
        public MenuSync[] Items { get; set; }
        public string SynchronizationToken { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class GenericItemsResultOfCookingScheduleSync {
        public CookingScheduleSync[] Items { get; set; }
        public string SynchronizationToken { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class BulkModifyRecipeResult {
        public ModifyRecipeResult[] Results { get; set; }
    }

    /// <summary>
    /// Recipe echoes the recipe sent, with the server's ids of it and of its groups, ingredients,
    /// directions and tags.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class ModifyRecipeResult {
        public bool Success { get; set; }
        public RecipeSync Recipe { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class BulkModifyMenuResult {
        public ModifyMenuResult[] Results { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class ModifyMenuResult {
        public bool Success { get; set; }
        public int ClientId { get; set; }
        public bool Delete { get; set; }
        public int ServerId { get; set; }
        public TagSync[] Tags { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class BulkModifyItemResult {
        public ModifyItemResult[] Results { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class ModifyItemResult {
        public bool Success { get; set; }
        public int ClientId { get; set; }
        public bool Delete { get; set; }
        public int ServerId { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class ImportRecipeResult {
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class RecipeSync {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public bool IsNew { get; set; }
        public bool Delete { get; set; }
        public DateTime ClientCreated { get; set; }
        public DateTime ClientLastModified { get; set; }
        public DateTime? ServerCreated { get; set; }
        public DateTime? ServerLastModified { get; set; }
        public string Title { get; set; }
        public string NormalizedTitle { get; set; }
        public string Description { get; set; }
        public string ActiveTime { get; set; }
        public string TotalTime { get; set; }
        public string Yield { get; set; }
        public string Note { get; set; }
        public string Url { get; set; }
        public string Source { get; set; }
        public string ManualSource { get; set; }
        public string ImageUrl { get; set; }
        public bool Favorite { get; set; }
        public IngredientSyncGroup[] Ingredients { get; set; }
        public DirectionSyncGroup[] Directions { get; set; }
        public TagSync[] Tags { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class IngredientSyncGroup {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public int? DisplayOrder { get; set; }
        public string Title { get; set; }
        public IngredientSync[] Ingredients { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class IngredientSync {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public int? DisplayOrder { get; set; }
        public string Quantity { get; set; }
        public string Text { get; set; }
        public int? ParserVariationId { get; set; }
        public int? ParserMeasurementId { get; set; }
        public int? LinkedRecipeId { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class DirectionSyncGroup {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public int? DisplayOrder { get; set; }
        public string Title { get; set; }
        public DirectionSync[] Directions { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class DirectionSync {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public int DisplayOrder { get; set; }
        public string Text { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class TagSync {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Recipes and Multipliers run in parallel, in the menu's order.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class MenuSync {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public bool Delete { get; set; }
        public DateTime ClientCreated { get; set; }
        public DateTime ClientLastModified { get; set; }
        public DateTime? ServerCreated { get; set; }
        public DateTime? ServerLastModified { get; set; }
        public string Title { get; set; }
        public string NormalizedTitle { get; set; }
        public string Note { get; set; }
        public int[] Recipes { get; set; }
        public string[] Multipliers { get; set; }
        public TagSync[] Tags { get; set; }
    }

    /// <summary>
    /// One entry of the planner: a recipe, a menu or a text, on a day and at a meal.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class CookingScheduleSync {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public bool Delete { get; set; }
        public DateTime ClientCreated { get; set; }
        public DateTime? ServerCreated { get; set; }
        public DateTime? ServerLastModified { get; set; }
        public DateTime Date { get; set; }
        public MealType Meal { get; set; }
        public int? DisplayOrder { get; set; }
        public int? RecipeId { get; set; }
        public int? MenuId { get; set; }
        public string Text { get; set; }
        public string Multiplier { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class RelatedRecipeSync {
        public int? ClientId { get; set; }
        public int? ServerId { get; set; }
        public bool Delete { get; set; }
        public int RecipeClientId { get; set; }
        public int? RecipeServerId { get; set; }
        public int LinkedRecipeClientId { get; set; }
        public int? LinkedRecipeServerId { get; set; }
    }

    public class RegisterUserCompletedEventArgs : ServiceCompletedEventArgs<RegisterUserResult> {
        internal RegisterUserCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class RegisterUserExCompletedEventArgs : ServiceCompletedEventArgs<RegisterUserResult> {
        internal RegisterUserExCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class GenerateLoginTokenCompletedEventArgs : ServiceCompletedEventArgs<LoginTokenResult> {
        internal GenerateLoginTokenCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class GenerateLoginTokenFBCompletedEventArgs : ServiceCompletedEventArgs<LoginTokenResult> {
        internal GenerateLoginTokenFBCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class HasUpdatesCompletedEventArgs : ServiceCompletedEventArgs<HasUpdatesResult> {
        internal HasUpdatesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class RetrieveRecipesCompletedEventArgs : ServiceCompletedEventArgs<GenericItemsResultOfRecipeSync> {
        internal RetrieveRecipesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class RetrieveRelatedRecipesCompletedEventArgs : ServiceCompletedEventArgs<GenericItemsResultOfRelatedRecipeSync> {
        internal RetrieveRelatedRecipesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class RetrieveMenusCompletedEventArgs : ServiceCompletedEventArgs<GenericItemsResultOfMenuSync> {
        internal RetrieveMenusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class RetrieveScheduleCompletedEventArgs : ServiceCompletedEventArgs<GenericItemsResultOfCookingScheduleSync> {
        internal RetrieveScheduleCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class ModifyRecipesCompletedEventArgs : ServiceCompletedEventArgs<BulkModifyRecipeResult> {
        internal ModifyRecipesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class UploadImageForRecipeCompletedEventArgs : ServiceCompletedEventArgs<string> {
        internal UploadImageForRecipeCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class ModifyMenusCompletedEventArgs : ServiceCompletedEventArgs<BulkModifyMenuResult> {
        internal ModifyMenusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class ModifySchedulesCompletedEventArgs : ServiceCompletedEventArgs<BulkModifyItemResult> {
        internal ModifySchedulesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class ModifyRelatedRecipesCompletedEventArgs : ServiceCompletedEventArgs<BulkModifyItemResult> {
        internal ModifyRelatedRecipesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class IsSupportedImportSiteCompletedEventArgs : ServiceCompletedEventArgs<bool> {
        internal IsSupportedImportSiteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class ImportRecipeFromUrlCompletedEventArgs : ServiceCompletedEventArgs<ImportRecipeResult> {
        internal ImportRecipeFromUrlCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }
}
