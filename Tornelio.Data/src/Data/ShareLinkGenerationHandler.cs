/*
 * Callback handed the generated share link as a URL string.
 */
namespace Tornelio.Data
{
    public delegate void ShareLinkGenerationHandler(string url);
}
