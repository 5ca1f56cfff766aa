/*
 * Wraps a remote SOAP service so the app can call each operation in three styles: a blocking call,
 * a Begin/End pair, and an event-based Async call. Every style passes the operation name and an
 * argument array to an inherited method: Invoke, BeginInvoke or InvokeAsync. That method uses the
 * name to find the matching method on this class, reads its SoapDocumentMethod attribute, and
 * serializes the arguments in array order. It returns the response values as an object array,
 * whose first element the caller casts to the return type. The event-based path keeps
 * per-operation state: a callback field created on first use, and a public event raised from that
 * callback when the response arrives. The only setup is the endpoint address passed to the
 * constructor.
 */
namespace Tornelio.Shared.Services.Sync {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Web.Services.Description;
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// DebuggerStepThrough makes the debugger step past these members instead of into them.
    /// DesignerCategory("code") opens the class in the code view. WebServiceBinding names the SOAP
    /// binding and the XML namespace that the per-method attributes below refer to.
    /// </summary>
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [WebServiceBindingAttribute(Name="SyncManagerSoap", Namespace="http://api.tornelio.com/")]
    public class SyncManager : SoapHttpClientProtocol {
        
        /// <summary>
        /// One callback field per operation, null until the first event-based call of that
        /// operation creates it. It points at the matching private On...Completed method, which
        /// turns the base class's InvokeCompletedEventArgs into that operation's own event.
        /// </summary>
        private System.Threading.SendOrPostCallback RegisterUserOperationCompleted;
        
        private System.Threading.SendOrPostCallback RegisterUserExOperationCompleted;
        
        private System.Threading.SendOrPostCallback ResendEmailVerificationOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendForgotPasswordOperationCompleted;
        
        private System.Threading.SendOrPostCallback GenerateLoginTokenOperationCompleted;
        
        private System.Threading.SendOrPostCallback GenerateLoginTokenFBOperationCompleted;
        
        /// <summary>
        /// Shared by every HasUpdatesAsync call on this instance, so overlapping checks all
        /// complete through the same callback and are told apart only by their userState.
        /// </summary>
        private System.Threading.SendOrPostCallback HasUpdatesOperationCompleted;
        
        private System.Threading.SendOrPostCallback RetrieveRecipesOperationCompleted;
        
        private System.Threading.SendOrPostCallback RetrieveRelatedRecipesOperationCompleted;
        
        private System.Threading.SendOrPostCallback RetrieveMenusOperationCompleted;
        
        private System.Threading.SendOrPostCallback RetrieveScheduleOperationCompleted;
        
        private System.Threading.SendOrPostCallback ModifyRecipesOperationCompleted;
        
        private System.Threading.SendOrPostCallback UploadImageForRecipeOperationCompleted;
        
        private System.Threading.SendOrPostCallback ModifyMenusOperationCompleted;
        
        private System.Threading.SendOrPostCallback ModifySchedulesOperationCompleted;
        
        private System.Threading.SendOrPostCallback ModifyRelatedRecipesOperationCompleted;
        
        private System.Threading.SendOrPostCallback IsSupportedImportSiteOperationCompleted;
        
        private System.Threading.SendOrPostCallback ImportRecipeFromUrlOperationCompleted;

        /// <summary>
        /// The address is stored in the inherited Url property, and every operation below posts to
        /// it. This is the only constructor, so every instance starts with an address, and nothing
        /// here checks its form.
        /// </summary>
        public SyncManager(string url) {
            this.Url = url;
        }

        /// <summary>
        /// Raised once for each completed RegisterUserAsync call, whether it succeeded, failed or
        /// was cancelled. Only the Async methods raise these events; the blocking and Begin/End
        /// forms never do. A handler reads Error and Cancelled first, because a failure arrives
        /// there instead of as a thrown exception.
        /// </summary>
        public event RegisterUserCompletedEventHandler RegisterUserCompleted;

        public event RegisterUserExCompletedEventHandler RegisterUserExCompleted;

        public event ResendEmailVerificationCompletedEventHandler ResendEmailVerificationCompleted;

        public event SendForgotPasswordCompletedEventHandler SendForgotPasswordCompleted;

        public event GenerateLoginTokenCompletedEventHandler GenerateLoginTokenCompleted;

        public event GenerateLoginTokenFBCompletedEventHandler GenerateLoginTokenFBCompleted;

        public event HasUpdatesCompletedEventHandler HasUpdatesCompleted;

        public event RetrieveRecipesCompletedEventHandler RetrieveRecipesCompleted;

        public event RetrieveRelatedRecipesCompletedEventHandler RetrieveRelatedRecipesCompleted;

        public event RetrieveMenusCompletedEventHandler RetrieveMenusCompleted;

        public event RetrieveScheduleCompletedEventHandler RetrieveScheduleCompleted;

        public event ModifyRecipesCompletedEventHandler ModifyRecipesCompleted;

        public event UploadImageForRecipeCompletedEventHandler UploadImageForRecipeCompleted;

        public event ModifyMenusCompletedEventHandler ModifyMenusCompleted;

        public event ModifySchedulesCompletedEventHandler ModifySchedulesCompleted;

        public event ModifyRelatedRecipesCompletedEventHandler ModifyRelatedRecipesCompleted;

        public event IsSupportedImportSiteCompletedEventHandler IsSupportedImportSiteCompleted;

        public event ImportRecipeFromUrlCompletedEventHandler ImportRecipeFromUrlCompleted;

        /// <summary>
        /// The first argument becomes the SOAPAction HTTP header. Wrapped puts the parameters
        /// inside one request element named after the operation, and Literal writes them as plain
        /// XML elements rather than SOAP-encoded values. Invoke finds this attribute through the
        /// string "RegisterUser", so renaming the method without that string, or the reverse,
        /// breaks every variant of this call.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/RegisterUser", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public RegisterUserResult RegisterUser(string firstName, string lastName, string email, string password) {
            // The array order must equal this method's parameter order, because the base class
            // pairs values with parameters by position. Swapping email and password here would
            // send each value under the other's element name.
            object[] results = this.Invoke("RegisterUser", new object[] {
                        firstName,
                        lastName,
                        email,
                        password});
            // Invoke returns the response values with the return value first. A SOAP fault never
            // reaches this line, because Invoke throws a SoapException for it. A null first
            // element casts to null without error.
            return ((RegisterUserResult)(results[0]));
        }

        /// <summary>
        /// Starts the same request without blocking and returns at once. The callback and
        /// asyncState are not sent; they stay on the client and come back through the IAsyncResult.
        /// EndRegisterUser must then be called with that IAsyncResult to get the result.
        /// </summary>
        public System.IAsyncResult BeginRegisterUser(string firstName, string lastName, string email, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RegisterUser", new object[] {
                        firstName,
                        lastName,
                        email,
                        password}, callback, asyncState);
        }

        /// <summary>
        /// Blocks until the request started by BeginRegisterUser has finished, if it has not yet.
        /// Any SOAP fault or network error from that request is thrown here, not in the Begin call.
        /// </summary>
        public RegisterUserResult EndRegisterUser(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RegisterUserResult)(results[0]));
        }

        /// <summary>
        /// Passes a null userState, so completions of overlapping calls started through this
        /// overload cannot be told apart in the handler.
        /// </summary>
        public void RegisterUserAsync(string firstName, string lastName, string email, string password) {
            this.RegisterUserAsync(firstName, lastName, email, password, null);
        }

        public void RegisterUserAsync(string firstName, string lastName, string email, string password, object userState) {
            // Creates the shared callback only once, on the first event-based call, and reuses it
            // afterwards, so an instance that never uses this style allocates none.
            if ((this.RegisterUserOperationCompleted == null)) {
                this.RegisterUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterUserCompleted);
            }
            // The request runs in the background. OnRegisterUserCompleted is posted through the
            // SynchronizationContext that was current when this method was called, so a call made
            // on the UI thread raises its event on that thread.
            this.InvokeAsync("RegisterUser", new object[] {
                        firstName,
                        lastName,
                        email,
                        password}, this.RegisterUserOperationCompleted, userState);
        }

        /// <summary>
        /// Receives the base class's InvokeCompletedEventArgs and repacks its Results, Error,
        /// Cancelled and UserState into the operation's own event arguments. With no subscriber,
        /// the completion, including any error, is dropped without a trace.
        /// </summary>
        private void OnRegisterUserCompleted(object arg) {
            if ((this.RegisterUserCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.RegisterUserCompleted(this, new RegisterUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Differs from RegisterUser only by the extra source parameter and its own action name.
        /// Both responses are read as RegisterUserResult, so the code that handles the result can
        /// serve either call.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/RegisterUserEx", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public RegisterUserResult RegisterUserEx(string firstName, string lastName, string email, string password, string source) {
            // source is last both here and in the signature. The Begin and Async variants below
            // repeat this exact order, so adding a parameter means changing all of them along with
            // this method.
            object[] results = this.Invoke("RegisterUserEx", new object[] {
                        firstName,
                        lastName,
                        email,
                        password,
                        source});
            return ((RegisterUserResult)(results[0]));
        }

        /// <summary>
        /// As with every Begin method here, the callback may be null; the returned IAsyncResult can
        /// instead be waited on through its AsyncWaitHandle.
        /// </summary>
        public System.IAsyncResult BeginRegisterUserEx(string firstName, string lastName, string email, string password, string source, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RegisterUserEx", new object[] {
                        firstName,
                        lastName,
                        email,
                        password,
                        source}, callback, asyncState);
        }

        /// <summary>
        /// Each IAsyncResult from BeginRegisterUserEx is to be ended once, here. results[0] is the
        /// same return slot that the blocking call reads.
        /// </summary>
        public RegisterUserResult EndRegisterUserEx(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RegisterUserResult)(results[0]));
        }

        public void RegisterUserExAsync(string firstName, string lastName, string email, string password, string source) {
            this.RegisterUserExAsync(firstName, lastName, email, password, source, null);
        }

        /// <summary>
        /// userState is kept on the client and handed back unchanged in the event arguments. A
        /// caller that starts several registrations can pass a distinct object for each one to
        /// match every completion to its request.
        /// </summary>
        public void RegisterUserExAsync(string firstName, string lastName, string email, string password, string source, object userState) {
            if ((this.RegisterUserExOperationCompleted == null)) {
                this.RegisterUserExOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRegisterUserExCompleted);
            }
            this.InvokeAsync("RegisterUserEx", new object[] {
                        firstName,
                        lastName,
                        email,
                        password,
                        source}, this.RegisterUserExOperationCompleted, userState);
        }

        /// <summary>
        /// Runs for every RegisterUserExAsync call on this instance, whoever started it. One
        /// subscriber therefore sees completions from all callers, and userState is the only link
        /// back to a particular call.
        /// </summary>
        private void OnRegisterUserExCompleted(object arg) {
            if ((this.RegisterUserExCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.RegisterUserExCompleted(this, new RegisterUserExCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Declared void, so the array returned by Invoke is ignored. Success shows only as the
        /// absence of an exception, while a SoapException or WebException means the call failed.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/ResendEmailVerification", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public void ResendEmailVerification(string email) {
            this.Invoke("ResendEmailVerification", new object[] {
                        email});
        }

        public System.IAsyncResult BeginResendEmailVerification(string email, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ResendEmailVerification", new object[] {
                        email}, callback, asyncState);
        }

        /// <summary>
        /// Returns nothing but still has to be called, since on this path it is the only place a
        /// failure of the resend request shows up.
        /// </summary>
        public void EndResendEmailVerification(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        public void ResendEmailVerificationAsync(string email) {
            this.ResendEmailVerificationAsync(email, null);
        }

        /// <summary>
        /// Uses the shared callback. The event it leads to carries no result, because the operation
        /// has none.
        /// </summary>
        public void ResendEmailVerificationAsync(string email, object userState) {
            if ((this.ResendEmailVerificationOperationCompleted == null)) {
                this.ResendEmailVerificationOperationCompleted = new System.Threading.SendOrPostCallback(this.OnResendEmailVerificationCompleted);
            }
            this.InvokeAsync("ResendEmailVerification", new object[] {
                        email}, this.ResendEmailVerificationOperationCompleted, userState);
        }

        /// <summary>
        /// Uses the plain AsyncCompletedEventArgs because there is no return value to hold, so
        /// handlers read only Error, Cancelled and UserState.
        /// </summary>
        private void OnResendEmailVerificationCompleted(object arg) {
            if ((this.ResendEmailVerificationCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.ResendEmailVerificationCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes only the email address and returns nothing. How an unknown address is treated is
        /// decided by the server and shows up here only if the server answers with a fault.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/SendForgotPassword", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public void SendForgotPassword(string email) {
            this.Invoke("SendForgotPassword", new object[] {
                        email});
        }

        public System.IAsyncResult BeginSendForgotPassword(string email, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendForgotPassword", new object[] {
                        email}, callback, asyncState);
        }

        /// <summary>
        /// Ending the call is the only way to learn, on the Begin/End path, whether the request
        /// failed.
        /// </summary>
        public void EndSendForgotPassword(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        public void SendForgotPasswordAsync(string email) {
            this.SendForgotPasswordAsync(email, null);
        }

        /// <summary>
        /// Same lazy callback creation as the other Async methods, keyed to this operation's own
        /// field, so completions never cross over to another operation's event.
        /// </summary>
        public void SendForgotPasswordAsync(string email, object userState) {
            if ((this.SendForgotPasswordOperationCompleted == null)) {
                this.SendForgotPasswordOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendForgotPasswordCompleted);
            }
            this.InvokeAsync("SendForgotPassword", new object[] {
                        email}, this.SendForgotPasswordOperationCompleted, userState);
        }

        /// <summary>
        /// The handler gets no result, only whether the request completed, failed or was cancelled.
        /// </summary>
        private void OnSendForgotPasswordCompleted(object arg) {
            if ((this.SendForgotPasswordCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.SendForgotPasswordCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends the email and password as literal elements of the SOAP body. The scheme of the
        /// constructor's Url decides whether that body is encrypted on the wire.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/GenerateLoginToken", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public LoginTokenResult GenerateLoginToken(string email, string password) {
            object[] results = this.Invoke("GenerateLoginToken", new object[] {
                        email,
                        password});
            // A completed request reports back through the returned object, not through an
            // exception; what that object says about the credentials is up to LoginTokenResult.
            return ((LoginTokenResult)(results[0]));
        }

        /// <summary>
        /// Both credentials are captured in the argument array at call time, so later changes to
        /// the caller's variables do not affect the request already started.
        /// </summary>
        public System.IAsyncResult BeginGenerateLoginToken(string email, string password, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GenerateLoginToken", new object[] {
                        email,
                        password}, callback, asyncState);
        }

        /// <summary>
        /// Like the blocking call, this returns a LoginTokenResult from the first result slot or
        /// throws what the request raised.
        /// </summary>
        public LoginTokenResult EndGenerateLoginToken(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoginTokenResult)(results[0]));
        }

        public void GenerateLoginTokenAsync(string email, string password) {
            this.GenerateLoginTokenAsync(email, password, null);
        }

        /// <summary>
        /// Overlapping login attempts share one callback and are distinguished only by userState.
        /// </summary>
        public void GenerateLoginTokenAsync(string email, string password, object userState) {
            if ((this.GenerateLoginTokenOperationCompleted == null)) {
                this.GenerateLoginTokenOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerateLoginTokenCompleted);
            }
            this.InvokeAsync("GenerateLoginToken", new object[] {
                        email,
                        password}, this.GenerateLoginTokenOperationCompleted, userState);
        }

        /// <summary>
        /// The event arguments receive the whole Results array; the login result sits in its first
        /// element, as in the blocking call.
        /// </summary>
        private void OnGenerateLoginTokenCompleted(object arg) {
            if ((this.GenerateLoginTokenCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.GenerateLoginTokenCompleted(this, new GenerateLoginTokenCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes a token from the social login and its expiry instead of an email and password. It
        /// answers with the same LoginTokenResult as GenerateLoginToken, so both login paths can
        /// share the code that handles the result.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/GenerateLoginTokenFB", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public LoginTokenResult GenerateLoginTokenFB(string accessToken, System.DateTime tokenExpiration) {
            // tokenExpiration is a DateTime value boxed into the object array. XmlSerializer
            // writes it as an xs:dateTime whose offset depends on its Kind: a Local value carries
            // the device's offset, a Utc value ends in Z, and an Unspecified value carries none.
            object[] results = this.Invoke("GenerateLoginTokenFB", new object[] {
                        accessToken,
                        tokenExpiration});
            return ((LoginTokenResult)(results[0]));
        }

        /// <summary>
        /// The expiry is copied into the array as a boxed value when the call starts.
        /// </summary>
        public System.IAsyncResult BeginGenerateLoginTokenFB(string accessToken, System.DateTime tokenExpiration, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GenerateLoginTokenFB", new object[] {
                        accessToken,
                        tokenExpiration}, callback, asyncState);
        }

        /// <summary>
        /// Reads the same result type as EndGenerateLoginToken, so a caller can end either login
        /// path with the same follow-up code.
        /// </summary>
        public LoginTokenResult EndGenerateLoginTokenFB(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((LoginTokenResult)(results[0]));
        }

        public void GenerateLoginTokenFBAsync(string accessToken, System.DateTime tokenExpiration) {
            this.GenerateLoginTokenFBAsync(accessToken, tokenExpiration, null);
        }

        /// <summary>
        /// The DateTime travels in the argument array exactly as in the blocking call, so the same
        /// Kind rules apply to its offset.
        /// </summary>
        public void GenerateLoginTokenFBAsync(string accessToken, System.DateTime tokenExpiration, object userState) {
            if ((this.GenerateLoginTokenFBOperationCompleted == null)) {
                this.GenerateLoginTokenFBOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGenerateLoginTokenFBCompleted);
            }
            this.InvokeAsync("GenerateLoginTokenFB", new object[] {
                        accessToken,
                        tokenExpiration}, this.GenerateLoginTokenFBOperationCompleted, userState);
        }

        /// <summary>
        /// Raised only for GenerateLoginTokenFBAsync; the email-and-password login has its own
        /// event.
        /// </summary>
        private void OnGenerateLoginTokenFBCompleted(object arg) {
            if ((this.GenerateLoginTokenFBCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.GenerateLoginTokenFBCompleted(this, new GenerateLoginTokenFBCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes the user token plus one sync token each for recipes, menus and schedule, in that
        /// order. All four are strings, so passing them in the wrong order compiles and sends
        /// without error, and only the server's answer shows the mix-up.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/HasUpdates", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public HasUpdatesResult HasUpdates(string userToken, string recipeSyncToken, string menuSyncToken, string scheduleSyncToken) {
            // The argument order repeats the signature; the Begin and Async forms below must keep
            // the same order.
            object[] results = this.Invoke("HasUpdates", new object[] {
                        userToken,
                        recipeSyncToken,
                        menuSyncToken,
                        scheduleSyncToken});
            return ((HasUpdatesResult)(results[0]));
        }

        /// <summary>
        /// Sends the same four strings as the blocking form; only the way the answer comes back
        /// differs.
        /// </summary>
        public System.IAsyncResult BeginHasUpdates(string userToken, string recipeSyncToken, string menuSyncToken, string scheduleSyncToken, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("HasUpdates", new object[] {
                        userToken,
                        recipeSyncToken,
                        menuSyncToken,
                        scheduleSyncToken}, callback, asyncState);
        }

        /// <summary>
        /// The HasUpdatesResult read here is the same type the blocking call returns.
        /// </summary>
        public HasUpdatesResult EndHasUpdates(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((HasUpdatesResult)(results[0]));
        }

        public void HasUpdatesAsync(string userToken, string recipeSyncToken, string menuSyncToken, string scheduleSyncToken) {
            this.HasUpdatesAsync(userToken, recipeSyncToken, menuSyncToken, scheduleSyncToken, null);
        }

        /// <summary>
        /// A periodic caller that reuses one userState object for every check cannot tell one
        /// completion from another in the handler.
        /// </summary>
        public void HasUpdatesAsync(string userToken, string recipeSyncToken, string menuSyncToken, string scheduleSyncToken, object userState) {
            if ((this.HasUpdatesOperationCompleted == null)) {
                this.HasUpdatesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnHasUpdatesCompleted);
            }
            this.InvokeAsync("HasUpdates", new object[] {
                        userToken,
                        recipeSyncToken,
                        menuSyncToken,
                        scheduleSyncToken}, this.HasUpdatesOperationCompleted, userState);
        }

        /// <summary>
        /// Repacks the result so a subscriber can read it without touching
        /// InvokeCompletedEventArgs.
        /// </summary>
        private void OnHasUpdatesCompleted(object arg) {
            if ((this.HasUpdatesCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.HasUpdatesCompleted(this, new HasUpdatesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes the user token, a sync token and a count. count is an int written as xs:int, so
        /// any value from int.MinValue to int.MaxValue is sent as given, with no range check on
        /// this side. RetrieveRelatedRecipes, RetrieveMenus and RetrieveSchedule share this shape;
        /// only the action name and result type differ.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/RetrieveRecipes", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public GenericItemsResultOfRecipeSync RetrieveRecipes(string userToken, string syncToken, int count) {
            // The int count is boxed into the array alongside the two strings, in signature order.
            object[] results = this.Invoke("RetrieveRecipes", new object[] {
                        userToken,
                        syncToken,
                        count});
            return ((GenericItemsResultOfRecipeSync)(results[0]));
        }

        /// <summary>
        /// Starts the recipe download without blocking; EndRetrieveRecipes collects it.
        /// </summary>
        public System.IAsyncResult BeginRetrieveRecipes(string userToken, string syncToken, int count, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RetrieveRecipes", new object[] {
                        userToken,
                        syncToken,
                        count}, callback, asyncState);
        }

        /// <summary>
        /// Returns the recipe-specific result type, matching the blocking call.
        /// </summary>
        public GenericItemsResultOfRecipeSync EndRetrieveRecipes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericItemsResultOfRecipeSync)(results[0]));
        }

        public void RetrieveRecipesAsync(string userToken, string syncToken, int count) {
            this.RetrieveRecipesAsync(userToken, syncToken, count, null);
        }

        /// <summary>
        /// Paging through results with several of these calls at once needs a distinct userState
        /// for each, because they share one callback.
        /// </summary>
        public void RetrieveRecipesAsync(string userToken, string syncToken, int count, object userState) {
            if ((this.RetrieveRecipesOperationCompleted == null)) {
                this.RetrieveRecipesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRetrieveRecipesCompleted);
            }
            this.InvokeAsync("RetrieveRecipes", new object[] {
                        userToken,
                        syncToken,
                        count}, this.RetrieveRecipesOperationCompleted, userState);
        }

        /// <summary>
        /// Raised only for recipe retrieval; each of the other retrieve operations has its own
        /// event.
        /// </summary>
        private void OnRetrieveRecipesCompleted(object arg) {
            if ((this.RetrieveRecipesCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.RetrieveRecipesCompleted(this, new RetrieveRecipesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes the same userToken, syncToken and count as RetrieveRecipes, under its own action
        /// name and result type. Its sync token is separate from the three that HasUpdates takes,
        /// since HasUpdates has none for related recipes.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/RetrieveRelatedRecipes", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public GenericItemsResultOfRelatedRecipeSync RetrieveRelatedRecipes(string userToken, string syncToken, int count) {
            object[] results = this.Invoke("RetrieveRelatedRecipes", new object[] {
                        userToken,
                        syncToken,
                        count});
            return ((GenericItemsResultOfRelatedRecipeSync)(results[0]));
        }

        /// <summary>
        /// Same three values as the blocking call, plus the client-only callback and state.
        /// </summary>
        public System.IAsyncResult BeginRetrieveRelatedRecipes(string userToken, string syncToken, int count, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RetrieveRelatedRecipes", new object[] {
                        userToken,
                        syncToken,
                        count}, callback, asyncState);
        }

        /// <summary>
        /// Reads the related-recipe result type from the first slot.
        /// </summary>
        public GenericItemsResultOfRelatedRecipeSync EndRetrieveRelatedRecipes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericItemsResultOfRelatedRecipeSync)(results[0]));
        }

        public void RetrieveRelatedRecipesAsync(string userToken, string syncToken, int count) {
            this.RetrieveRelatedRecipesAsync(userToken, syncToken, count, null);
        }

        /// <summary>
        /// Uses its own callback field, separate from RetrieveRecipesAsync, so the two downloads
        /// can run at the same time without mixing events.
        /// </summary>
        public void RetrieveRelatedRecipesAsync(string userToken, string syncToken, int count, object userState) {
            if ((this.RetrieveRelatedRecipesOperationCompleted == null)) {
                this.RetrieveRelatedRecipesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRetrieveRelatedRecipesCompleted);
            }
            this.InvokeAsync("RetrieveRelatedRecipes", new object[] {
                        userToken,
                        syncToken,
                        count}, this.RetrieveRelatedRecipesOperationCompleted, userState);
        }

        /// <summary>
        /// Subscribers to RetrieveRecipesCompleted do not see these completions.
        /// </summary>
        private void OnRetrieveRelatedRecipesCompleted(object arg) {
            if ((this.RetrieveRelatedRecipesCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.RetrieveRelatedRecipesCompleted(this, new RetrieveRelatedRecipesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Same shape as the other retrieve operations, with the menu-specific result type.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/RetrieveMenus", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public GenericItemsResultOfMenuSync RetrieveMenus(string userToken, string syncToken, int count) {
            object[] results = this.Invoke("RetrieveMenus", new object[] {
                        userToken,
                        syncToken,
                        count});
            return ((GenericItemsResultOfMenuSync)(results[0]));
        }

        /// <summary>
        /// Starts the menu download; EndRetrieveMenus must be called with the returned
        /// IAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginRetrieveMenus(string userToken, string syncToken, int count, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RetrieveMenus", new object[] {
                        userToken,
                        syncToken,
                        count}, callback, asyncState);
        }

        /// <summary>
        /// The cast matches the blocking call's return type.
        /// </summary>
        public GenericItemsResultOfMenuSync EndRetrieveMenus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericItemsResultOfMenuSync)(results[0]));
        }

        public void RetrieveMenusAsync(string userToken, string syncToken, int count) {
            this.RetrieveMenusAsync(userToken, syncToken, count, null);
        }

        /// <summary>
        /// The menu download completes through its own callback and event.
        /// </summary>
        public void RetrieveMenusAsync(string userToken, string syncToken, int count, object userState) {
            if ((this.RetrieveMenusOperationCompleted == null)) {
                this.RetrieveMenusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRetrieveMenusCompleted);
            }
            this.InvokeAsync("RetrieveMenus", new object[] {
                        userToken,
                        syncToken,
                        count}, this.RetrieveMenusOperationCompleted, userState);
        }

        /// <summary>
        /// Hands the menu result to subscribers along with any error or cancellation.
        /// </summary>
        private void OnRetrieveMenusCompleted(object arg) {
            if ((this.RetrieveMenusCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.RetrieveMenusCompleted(this, new RetrieveMenusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// The operation name is singular, unlike ModifySchedules, and the string passed to Invoke
        /// must keep exactly this spelling.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/RetrieveSchedule", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public GenericItemsResultOfCookingScheduleSync RetrieveSchedule(string userToken, string syncToken, int count) {
            // The action string here also reads RetrieveSchedule in the singular; a plural
            // spelling would match no method.
            object[] results = this.Invoke("RetrieveSchedule", new object[] {
                        userToken,
                        syncToken,
                        count});
            return ((GenericItemsResultOfCookingScheduleSync)(results[0]));
        }

        /// <summary>
        /// Begin form of the schedule download, with the same three sent values.
        /// </summary>
        public System.IAsyncResult BeginRetrieveSchedule(string userToken, string syncToken, int count, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RetrieveSchedule", new object[] {
                        userToken,
                        syncToken,
                        count}, callback, asyncState);
        }

        /// <summary>
        /// Reads the schedule-specific result type.
        /// </summary>
        public GenericItemsResultOfCookingScheduleSync EndRetrieveSchedule(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((GenericItemsResultOfCookingScheduleSync)(results[0]));
        }

        public void RetrieveScheduleAsync(string userToken, string syncToken, int count) {
            this.RetrieveScheduleAsync(userToken, syncToken, count, null);
        }

        /// <summary>
        /// The schedule download has its own callback field and event.
        /// </summary>
        public void RetrieveScheduleAsync(string userToken, string syncToken, int count, object userState) {
            if ((this.RetrieveScheduleOperationCompleted == null)) {
                this.RetrieveScheduleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnRetrieveScheduleCompleted);
            }
            this.InvokeAsync("RetrieveSchedule", new object[] {
                        userToken,
                        syncToken,
                        count}, this.RetrieveScheduleOperationCompleted, userState);
        }

        /// <summary>
        /// Passes the schedule result, error and cancel state to subscribers.
        /// </summary>
        private void OnRetrieveScheduleCompleted(object arg) {
            if ((this.RetrieveScheduleCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.RetrieveScheduleCompleted(this, new RetrieveScheduleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends the whole items array in one request and gets one BulkModifyRecipeResult back.
        /// XmlSerializer writes the array's elements in order, so an empty array still makes a
        /// request, just with no items. Recipes and menus have their own bulk result types, while
        /// schedules and related recipes share BulkModifyItemResult.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/ModifyRecipes", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public BulkModifyRecipeResult ModifyRecipes(string userToken, RecipeSync[] items) {
            // The array is placed in the argument list as a single value, not spread out, so the
            // server receives it as one parameter.
            object[] results = this.Invoke("ModifyRecipes", new object[] {
                        userToken,
                        items});
            return ((BulkModifyRecipeResult)(results[0]));
        }

        /// <summary>
        /// The array is referenced from the argument list when the call starts.
        /// </summary>
        public System.IAsyncResult BeginModifyRecipes(string userToken, RecipeSync[] items, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ModifyRecipes", new object[] {
                        userToken,
                        items}, callback, asyncState);
        }

        /// <summary>
        /// Reads the recipe bulk result from the first slot.
        /// </summary>
        public BulkModifyRecipeResult EndModifyRecipes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((BulkModifyRecipeResult)(results[0]));
        }

        public void ModifyRecipesAsync(string userToken, RecipeSync[] items) {
            this.ModifyRecipesAsync(userToken, items, null);
        }

        /// <summary>
        /// Uploading several batches at once needs a distinct userState for each to match the
        /// results.
        /// </summary>
        public void ModifyRecipesAsync(string userToken, RecipeSync[] items, object userState) {
            if ((this.ModifyRecipesOperationCompleted == null)) {
                this.ModifyRecipesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyRecipesCompleted);
            }
            this.InvokeAsync("ModifyRecipes", new object[] {
                        userToken,
                        items}, this.ModifyRecipesOperationCompleted, userState);
        }

        /// <summary>
        /// The event arguments carry the bulk result for the whole array, not one event per item.
        /// </summary>
        private void OnModifyRecipesCompleted(object arg) {
            if ((this.ModifyRecipesCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.ModifyRecipesCompleted(this, new ModifyRecipesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends a user token, an int recipe id and the image bytes. XmlSerializer writes the byte
        /// array as base64 text, which grows it by a third: a 300,000-byte photo goes out as
        /// 400,000 characters plus the envelope. The answer is a single string.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/UploadImageForRecipe", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public string UploadImageForRecipe(string userToken, int recipeId, byte[] data) {
            // data travels as one parameter, after the user token and recipe id, in signature
            // order.
            object[] results = this.Invoke("UploadImageForRecipe", new object[] {
                        userToken,
                        recipeId,
                        data});
            // The cast to string yields null without error if the response's first slot is null.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Starts the upload without blocking; large images make this the form that keeps the
        /// calling thread free.
        /// </summary>
        public System.IAsyncResult BeginUploadImageForRecipe(string userToken, int recipeId, byte[] data, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("UploadImageForRecipe", new object[] {
                        userToken,
                        recipeId,
                        data}, callback, asyncState);
        }

        /// <summary>
        /// The string is read from the same slot as in the blocking call.
        /// </summary>
        public string EndUploadImageForRecipe(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }

        public void UploadImageForRecipeAsync(string userToken, int recipeId, byte[] data) {
            this.UploadImageForRecipeAsync(userToken, recipeId, data, null);
        }

        /// <summary>
        /// The byte array is referenced in the argument list when the call starts.
        /// </summary>
        public void UploadImageForRecipeAsync(string userToken, int recipeId, byte[] data, object userState) {
            if ((this.UploadImageForRecipeOperationCompleted == null)) {
                this.UploadImageForRecipeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUploadImageForRecipeCompleted);
            }
            this.InvokeAsync("UploadImageForRecipe", new object[] {
                        userToken,
                        recipeId,
                        data}, this.UploadImageForRecipeOperationCompleted, userState);
        }

        /// <summary>
        /// The uploaded image's answer string reaches subscribers through the event arguments.
        /// </summary>
        private void OnUploadImageForRecipeCompleted(object arg) {
            if ((this.UploadImageForRecipeCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.UploadImageForRecipeCompleted(this, new UploadImageForRecipeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends all menu edits in one request and reads one BulkModifyMenuResult.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/ModifyMenus", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public BulkModifyMenuResult ModifyMenus(string userToken, MenuSync[] items) {
            object[] results = this.Invoke("ModifyMenus", new object[] {
                        userToken,
                        items});
            return ((BulkModifyMenuResult)(results[0]));
        }

        /// <summary>
        /// Begin form of the menu upload.
        /// </summary>
        public System.IAsyncResult BeginModifyMenus(string userToken, MenuSync[] items, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ModifyMenus", new object[] {
                        userToken,
                        items}, callback, asyncState);
        }

        /// <summary>
        /// Reads the menu bulk result.
        /// </summary>
        public BulkModifyMenuResult EndModifyMenus(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((BulkModifyMenuResult)(results[0]));
        }

        public void ModifyMenusAsync(string userToken, MenuSync[] items) {
            this.ModifyMenusAsync(userToken, items, null);
        }

        /// <summary>
        /// Uses the menu upload's own callback field.
        /// </summary>
        public void ModifyMenusAsync(string userToken, MenuSync[] items, object userState) {
            if ((this.ModifyMenusOperationCompleted == null)) {
                this.ModifyMenusOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyMenusCompleted);
            }
            this.InvokeAsync("ModifyMenus", new object[] {
                        userToken,
                        items}, this.ModifyMenusOperationCompleted, userState);
        }

        /// <summary>
        /// One event covers the whole menu batch.
        /// </summary>
        private void OnModifyMenusCompleted(object arg) {
            if ((this.ModifyMenusCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.ModifyMenusCompleted(this, new ModifyMenusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends all schedule edits in one request; the answer is the BulkModifyItemResult shared
        /// with ModifyRelatedRecipes.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/ModifySchedules", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public BulkModifyItemResult ModifySchedules(string userToken, CookingScheduleSync[] items) {
            object[] results = this.Invoke("ModifySchedules", new object[] {
                        userToken,
                        items});
            return ((BulkModifyItemResult)(results[0]));
        }

        /// <summary>
        /// Begin form of the schedule upload.
        /// </summary>
        public System.IAsyncResult BeginModifySchedules(string userToken, CookingScheduleSync[] items, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ModifySchedules", new object[] {
                        userToken,
                        items}, callback, asyncState);
        }

        /// <summary>
        /// Reads the shared BulkModifyItemResult type.
        /// </summary>
        public BulkModifyItemResult EndModifySchedules(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((BulkModifyItemResult)(results[0]));
        }

        public void ModifySchedulesAsync(string userToken, CookingScheduleSync[] items) {
            this.ModifySchedulesAsync(userToken, items, null);
        }

        /// <summary>
        /// Uses the schedule upload's own callback, separate from the related-recipe upload that
        /// shares its result type.
        /// </summary>
        public void ModifySchedulesAsync(string userToken, CookingScheduleSync[] items, object userState) {
            if ((this.ModifySchedulesOperationCompleted == null)) {
                this.ModifySchedulesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifySchedulesCompleted);
            }
            this.InvokeAsync("ModifySchedules", new object[] {
                        userToken,
                        items}, this.ModifySchedulesOperationCompleted, userState);
        }

        /// <summary>
        /// Only schedule uploads raise this event, even though the result type is shared.
        /// </summary>
        private void OnModifySchedulesCompleted(object arg) {
            if ((this.ModifySchedulesCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.ModifySchedulesCompleted(this, new ModifySchedulesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends all related-recipe edits in one request and reads the same BulkModifyItemResult
        /// type as ModifySchedules.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/ModifyRelatedRecipes", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public BulkModifyItemResult ModifyRelatedRecipes(string userToken, RelatedRecipeSync[] items) {
            object[] results = this.Invoke("ModifyRelatedRecipes", new object[] {
                        userToken,
                        items});
            return ((BulkModifyItemResult)(results[0]));
        }

        /// <summary>
        /// Begin form of the related-recipe upload.
        /// </summary>
        public System.IAsyncResult BeginModifyRelatedRecipes(string userToken, RelatedRecipeSync[] items, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ModifyRelatedRecipes", new object[] {
                        userToken,
                        items}, callback, asyncState);
        }

        /// <summary>
        /// The result has the same type as the schedule upload's, so the caller must remember which
        /// call it ended.
        /// </summary>
        public BulkModifyItemResult EndModifyRelatedRecipes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((BulkModifyItemResult)(results[0]));
        }

        public void ModifyRelatedRecipesAsync(string userToken, RelatedRecipeSync[] items) {
            this.ModifyRelatedRecipesAsync(userToken, items, null);
        }

        /// <summary>
        /// Uses its own callback field, so its completions reach only
        /// ModifyRelatedRecipesCompleted.
        /// </summary>
        public void ModifyRelatedRecipesAsync(string userToken, RelatedRecipeSync[] items, object userState) {
            if ((this.ModifyRelatedRecipesOperationCompleted == null)) {
                this.ModifyRelatedRecipesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnModifyRelatedRecipesCompleted);
            }
            this.InvokeAsync("ModifyRelatedRecipes", new object[] {
                        userToken,
                        items}, this.ModifyRelatedRecipesOperationCompleted, userState);
        }

        /// <summary>
        /// Subscribers to ModifySchedulesCompleted do not see these completions, despite the shared
        /// result type.
        /// </summary>
        private void OnModifyRelatedRecipesCompleted(object arg) {
            if ((this.ModifyRelatedRecipesCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.ModifyRelatedRecipesCompleted(this, new ModifyRelatedRecipesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends only the address and no user token, so it can be asked before the user has a
        /// token.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/IsSupportedImportSite", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public bool IsSupportedImportSite(string url) {
            object[] results = this.Invoke("IsSupportedImportSite", new object[] {
                        url});
            // results[0] holds a boxed bool, and the cast unboxes it. A failed request surfaces as
            // an exception rather than as false.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Begin form of the site check.
        /// </summary>
        public System.IAsyncResult BeginIsSupportedImportSite(string url, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsSupportedImportSite", new object[] {
                        url}, callback, asyncState);
        }

        /// <summary>
        /// Unboxes the answer exactly as the blocking call does.
        /// </summary>
        public bool EndIsSupportedImportSite(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        public void IsSupportedImportSiteAsync(string url) {
            this.IsSupportedImportSiteAsync(url, null);
        }

        /// <summary>
        /// A check made as the user types can be matched to its address by passing that address as
        /// userState.
        /// </summary>
        public void IsSupportedImportSiteAsync(string url, object userState) {
            if ((this.IsSupportedImportSiteOperationCompleted == null)) {
                this.IsSupportedImportSiteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsSupportedImportSiteCompleted);
            }
            this.InvokeAsync("IsSupportedImportSite", new object[] {
                        url}, this.IsSupportedImportSiteOperationCompleted, userState);
        }

        /// <summary>
        /// Gives subscribers the bool answer through the event arguments.
        /// </summary>
        private void OnIsSupportedImportSiteCompleted(object arg) {
            if ((this.IsSupportedImportSiteCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.IsSupportedImportSiteCompleted(this, new IsSupportedImportSiteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sends a user token with the page address, while IsSupportedImportSite sends only the
        /// address. Nothing on this side checks the address's form. This class does not require
        /// IsSupportedImportSite to be called first.
        /// </summary>
        [SoapDocumentMethodAttribute("http://api.tornelio.com/ImportRecipeFromUrl", RequestNamespace="http://api.tornelio.com/", ResponseNamespace="http://api.tornelio.com/", ParameterStyle=SoapParameterStyle.Wrapped, Use=SoapBindingUse.Literal)]
        public ImportRecipeResult ImportRecipeFromUrl(string userToken, string url) {
            // The user token comes first and the address second, matching the signature.
            object[] results = this.Invoke("ImportRecipeFromUrl", new object[] {
                        userToken,
                        url});
            return ((ImportRecipeResult)(results[0]));
        }

        /// <summary>
        /// Begin form of the recipe import.
        /// </summary>
        public System.IAsyncResult BeginImportRecipeFromUrl(string userToken, string url, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ImportRecipeFromUrl", new object[] {
                        userToken,
                        url}, callback, asyncState);
        }

        /// <summary>
        /// Reads the ImportRecipeResult from the first slot.
        /// </summary>
        public ImportRecipeResult EndImportRecipeFromUrl(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((ImportRecipeResult)(results[0]));
        }

        public void ImportRecipeFromUrlAsync(string userToken, string url) {
            this.ImportRecipeFromUrlAsync(userToken, url, null);
        }

        /// <summary>
        /// Each import started here completes through the shared callback, matched to its request
        /// only by userState.
        /// </summary>
        public void ImportRecipeFromUrlAsync(string userToken, string url, object userState) {
            if ((this.ImportRecipeFromUrlOperationCompleted == null)) {
                this.ImportRecipeFromUrlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnImportRecipeFromUrlCompleted);
            }
            this.InvokeAsync("ImportRecipeFromUrl", new object[] {
                        userToken,
                        url}, this.ImportRecipeFromUrlOperationCompleted, userState);
        }

        /// <summary>
        /// Raised only through ImportRecipeFromUrlAsync; the blocking and Begin/End forms of the
        /// import never raise this event.
        /// </summary>
        private void OnImportRecipeFromUrlCompleted(object arg) {
            if ((this.ImportRecipeFromUrlCompleted != null)) {
                InvokeCompletedEventArgs invokeArgs = ((InvokeCompletedEventArgs)(arg));
                this.ImportRecipeFromUrlCompleted(this, new ImportRecipeFromUrlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
