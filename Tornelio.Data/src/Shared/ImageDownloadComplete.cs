/*
 * Image download callback with file path and recipe id, plus image states.
 */
namespace Tornelio.Shared
{
    public delegate void ImageDownloadComplete(string path, int recipeId);
    public enum ImageStatus
    {
        NoImage,
        NeedsDownloading,
        HasImage,
        HasThumbOnly,
    }
}
