/*
 * SOAP proxy of the error report service, written like SyncManager. The app sends reports only
 * through the event-based call, so that form is here, together with the blocking method whose
 * name and SoapDocumentMethod attribute the inherited InvokeAsync looks up.
 */
namespace Tornelio.Shared.Services.Error {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System;
    using System.Xml.Serialization;

    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="ErrorReporterSoap", Namespace="http://api.tornelio.com/")]
    public class ErrorReporter : SoapHttpClientProtocol {

        private System.Threading.SendOrPostCallback CreateReportOperationCompleted;

        public ErrorReporter(string url) {
            this.Url = url;
        }

        public event CreateReportCompletedEventHandler CreateReportCompleted;

        /// <summary>
        /// Files a report made of the user's message and the device's console output. The answer
        /// tells whether the server kept it.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/CreateReport", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public bool CreateReport(string userToken, string message, string console) {
            object[] results = this.Invoke("CreateReport", new object[] {
                        userToken,
                        message,
                        console});
            return ((bool)(results[0]));
        }

        public void CreateReportAsync(string userToken, string message, string console, object userState) {
            if ((this.CreateReportOperationCompleted == null)) {
                this.CreateReportOperationCompleted = new System.Threading.SendOrPostCallback(this.OnCreateReportCompleted);
            }
            this.InvokeAsync("CreateReport", new object[] {
                        userToken,
                        message,
                        console}, this.CreateReportOperationCompleted, userState);
        }

        private void OnCreateReportCompleted(object arg) {
            if ((this.CreateReportCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.CreateReportCompleted(this, new CreateReportCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    public class CreateReportCompletedEventArgs : ServiceCompletedEventArgs<bool> {
        internal CreateReportCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }
}
