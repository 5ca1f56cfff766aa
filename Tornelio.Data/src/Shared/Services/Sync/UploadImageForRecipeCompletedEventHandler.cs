/*
 * Completion handler taking sender and args for uploading a recipe image.
 */
namespace Tornelio.Shared.Services.Sync
{
    public delegate void UploadImageForRecipeCompletedEventHandler(object sender, UploadImageForRecipeCompletedEventArgs args);
}
