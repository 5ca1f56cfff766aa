/*
 * SOAP proxy of the old shopping list service, written like SyncManager. The shopping list now
 * syncs through Tornelio.Api.Shopping, so the app only creates and aborts this proxy and calls
 * none of its operations. Their delegates are still declared beside it, so the event arguments
 * they name are here; as the app reads none of their results, Result is an object.
 */
namespace Tornelio.Shared.Services.Shopping {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;

    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="ShoppingListManagerSoap", Namespace="http://api.tornelio.com/")]
    public class ShoppingListManager : SoapHttpClientProtocol {

        public ShoppingListManager(string url) {
            this.Url = url;
        }
    }

    public class HasUpdatesCompletedEventArgs : ServiceCompletedEventArgs<object> {
        internal HasUpdatesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class RetrieveShoppingListAislesCompletedEventArgs : ServiceCompletedEventArgs<object> {
        internal RetrieveShoppingListAislesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class RetrieveShoppingListCompletedEventArgs : ServiceCompletedEventArgs<object> {
        internal RetrieveShoppingListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }

    public class UpdateShoppingListCompletedEventArgs : ServiceCompletedEventArgs<object> {
        internal UpdateShoppingListCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) {
        }
    }
}
