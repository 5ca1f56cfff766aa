/*
 * Callback handed the GeneratedEmailResult once an email has been generated.
 */
namespace Tornelio.Data
{
    public delegate void EmailGenerationHandler(GeneratedEmailResult result);
}
