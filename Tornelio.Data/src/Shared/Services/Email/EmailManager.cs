/*
 * SOAP proxy of the email service, written like SyncManager: each operation hands its name and
 * arguments to the inherited Invoke, which finds the method's SoapDocumentMethod attribute by that
 * name. Only the blocking calls that the app makes are here, with the values they carry and the
 * event arguments that the service's delegates name.
 */
namespace Tornelio.Shared.Services.Email {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System;
    using System.Xml.Serialization;

    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="EmailManagerSoap", Namespace="http://api.tornelio.com/")]
    public class EmailManager : SoapHttpClientProtocol {

        public EmailManager(string url) {
            this.Url = url;
        }

        /// <summary>
        /// Asks the server for the subject and body of an email about one recipe, which the app
        /// then sends itself. recipeId is the server's id of the recipe.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/GenerateSelfSentEmail", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public SelfSentEmailResult GenerateSelfSentEmail(string userToken, int recipeId) {
            object[] results = this.Invoke("GenerateSelfSentEmail", new object[] {
                        userToken,
                        recipeId});
            return ((SelfSentEmailResult)(results[0]));
        }

        /// <summary>
        /// Answers with the address of a page that shows the recipe to anyone who opens it.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/GenerateShareUrl", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public string GenerateShareUrl(GenerateShareUrlRequest request) {
            object[] results = this.Invoke("GenerateShareUrl", new object[] {
                        request});
            return ((string)(results[0]));
        }
    }

    /// <summary>
    /// RecipeId is the server's id of the recipe; Shortened asks for a short address.
    /// </summary>
    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class GenerateShareUrlRequest {
        public string UserToken { get; set; }
        public int RecipeId { get; set; }
        public bool Shortened { get; set; }
    }

    [XmlTypeAttribute(Namespace="http://api.tornelio.com/")]
    public class SelfSentEmailResult {
        public bool Success { get; set; }
        public string EmailSubject { get; set; }
        public string EmailBody { get; set; }
    }

    public class GenerateSelfSentEmailCompletedEventArgs : ServiceCompletedEventArgs<SelfSentEmailResult> {
        internal GenerateSelfSentEmailCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class GenerateSelfSentEmailForSiteCompletedEventArgs : ServiceCompletedEventArgs<SelfSentEmailResult> {
        internal GenerateSelfSentEmailForSiteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class GenerateShareUrlCompletedEventArgs : ServiceCompletedEventArgs<string> {
        internal GenerateShareUrlCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }
}
