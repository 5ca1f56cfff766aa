/*
 * Callback signatures for API calls: one receives the failure as an ApiException, the other the
 * typed result.
 */
namespace Tornelio.Api
{
    public delegate void ApiError(ApiException ex);
    public delegate void ApiSuccess<T>(T result);
}
