/*
 * Sends a report-sync request that carries only the user token to the diagnostic endpoint on
 * SynchronizationManager.ServerDomain, and returns the typed response from ApiHelper.Execute.
 */
using Tornelio.Data;

namespace Tornelio.Api.Diagnostic
{
    public static class DiagnosticApi
    {
        public static ReportSyncResponse ReportSync(string userToken)
        {
            var request = new ReportSyncRequest();
           
            request.UserToken = userToken;
            return ApiHelper.Execute<ReportSyncResponse>(
                SynchronizationManager.ServerDomain, "diagnostic", "reportsync", 1, request);
        }
     }
}
