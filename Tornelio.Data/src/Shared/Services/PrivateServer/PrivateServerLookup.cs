/*
 * SOAP proxy of the service that turns a private server's id into its address, written like
 * SyncManager, with the one blocking call that the app makes.
 */
namespace Tornelio.Shared.Services.PrivateServer {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System;
    using System.Xml.Serialization;

    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="PrivateServerLookupSoap", Namespace="http://api.tornelio.com/")]
    public class PrivateServerLookup : SoapHttpClientProtocol {

        public PrivateServerLookup(string url) {
            this.Url = url;
        }

        /// <summary>
        /// appType names the kind of device asking.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/GetServerAddress", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public ServerAddressResult GetServerAddress(string privateServerId, string appType) {
            object[] results = this.Invoke("GetServerAddress", new object[] {
                        privateServerId,
                        appType});
            return ((ServerAddressResult)(results[0]));
        }
    }

    /// <summary>
    /// Url is the server's host, with a port or path if it has one, and Secure tells whether it is
    /// reached by https. The two ids are those the app reports its analytics under.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class ServerAddressResult {
        public bool Success { get; set; }
        public string Url { get; set; }
        public bool Secure { get; set; }
        public string AnalyticsId { get; set; }
        public string PerformanceReportingId { get; set; }
    }

    public class GetServerAddressCompletedEventArgs : ServiceCompletedEventArgs<ServerAddressResult> {
        internal GetServerAddressCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }
}
