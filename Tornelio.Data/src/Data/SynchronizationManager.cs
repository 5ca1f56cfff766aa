/*
 * Keeps a local recipe database and a remote account in step, and runs login, registration, email
 * or share-link generation and error reports on BackgroundWorkers. SynchronizeAsync starts
 * HandleWorkerDoWork, which gets a login token, pushes local changes with UpdateRemoteFromLocal
 * and, only if that succeeds, pulls server changes with UpdateLocalFromRemote. Pushes go in
 * batches of ten and copy returned server ids onto local rows; pulls page through changes using
 * tokens kept in UserSettings. With a private server id set, CheckForPrivateServer builds the
 * clients on the first worker run. Writes lock the shared RecipeDataContext instance, and a sync
 * that logged an exception uploads its log.
 */
using System;
using System.Net;
using System.Web.Services;
using System.Text;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using Tornelio.Shared.Services.Error;
using Tornelio.Shared.Services.Sync;
using Tornelio.Shared.Services.Shopping;
using Tornelio.Shared.Services.PrivateServer;
using Tornelio.Shared.Services.Email;
using Tornelio.Shared;
using Tornelio.Api;
using Tornelio.Api.Shopping;
using System.Diagnostics;
using Tornelio.Api.Diagnostic;



namespace Tornelio.Data
{
    /// <summary>
    /// Each constructed instance replaces the static Instance, so the newest object is the one
    /// other code reaches through SynchronizationManager.Instance. One main worker drives the sync,
    /// and separate workers serve login, registration, email and error reports so that those
    /// requests can run while a sync is in progress.
    /// </summary>
    public class SynchronizationManager
    {
        /// <summary>
        /// Set to true at the start of HandleWorkerDoWork and back to false after its finally
        /// block. SynchronizeAsync, CancelAsync, ResetServerConfiguration and ResetAllData all read
        /// it, and the reset methods spin on it until the worker has finished.
        /// </summary>
        private bool _IsRunning;
        /// <summary>
        /// Guards _IsRunning, which is written on the worker thread and read from callers on other
        /// threads.
        /// </summary>
        private object _IsRunningLock = new object();
        /// <summary>
        /// Static, like the field it guards, so every instance serializes on the same lock when the
        /// domain is read or changed.
        /// </summary>
        private static object _ServerDomainLock = new object();
        /// <summary>
        /// Host of the server in use. The constructor sets the public host, CheckForPrivateServer
        /// sets the resolved private url, and ResetServerConfiguration clears it to empty until a
        /// private server is resolved again.
        /// </summary>
        private static string _ServerDomain;

        /// <summary>
        /// The kind of data the running sync is handling at the moment. Each push or pull section
        /// sets it before working and sets it back to None afterwards, so readers on other threads
        /// can tell which phase is active.
        /// </summary>
        private SynchronizationDataType _DataType;
        /// <summary>
        /// Guards _DataType, because the sync sections set it on the worker thread while other
        /// threads read it.
        /// </summary>
        private object _DataTypeLock = new object();
        /// <summary>
        /// Guards SyncLogBuilder and the session fields. The log-upload thread also takes it to
        /// read the log and clear it in one step, so no message can fall between the read and the
        /// reset.
        /// </summary>
        private object _SyncLogLock = new object();

        /// <summary>
        /// Raised from HandleWorkerDoWork, so it fires on the worker thread. It only fires once
        /// connectivity has been confirmed, and it fires before any login attempt.
        /// </summary>
        public event SynchronizationStartedHandler SynchronizationStarted;
        /// <summary>
        /// Raised from the RunWorkerCompleted handler with the final SynchronizationResult, after
        /// the worker has already set IsRunning back to false.
        /// </summary>
        public event SynchronizationCompleteHandler SynchronizationComplete;
        /// <summary>
        /// Raised from the ProgressChanged handler with the current SynchronizationState and a
        /// percentage between 0 and 100 that CalcPercentage computes for the current section.
        /// </summary>
        public event SynchronizationStatusChangedHandler SynchronizationStatusChanged;

        /// <summary>
        /// Receives the LoginResult that the login worker places in its result. Every path through
        /// HandleLoginWorkerDoWork assigns a result, so the value passed here is never missing.
        /// </summary>
        public event LoginCompleteHandler LoginComplete;
        public event RegisterCompleteHandler RegisterComplete;
        /// <summary>
        /// Raised after CheckForPrivateServer has built the clients for a private server, and also
        /// at the end of every ResetServerConfiguration call, whichever server that call selects.
        /// </summary>
        public event EventHandler PrivateServerResolved;
        /// <summary>
        /// Receives a GeneratedEmailResult. When the email worker produced nothing, which includes
        /// a failed login, the handler substitutes a result with Success set to false.
        /// </summary>
        public event EmailGenerationHandler EmailGenerationComplete;
        /// <summary>
        /// Receives the share link string produced by the email worker. It only fires when the
        /// worker's result is actually a string.
        /// </summary>
        public event ShareLinkGenerationHandler ShareLinkGenerationComplete;
        public event EventHandler ErrorReportComplete;
        public event MarketPurchaseHandler MarketPurchaseComplete;


        /// <summary>
        /// Main sync client. It stays null while a private server id is configured but not yet
        /// resolved. Every worker checks it for null and, where it is missing, reports
        /// InvalidPrivateServer or simply skips its work.
        /// </summary>
        public SyncManager Service
        {
            get;
            private set;
        }

        /// <summary>
        /// Created and reset together with Service. Shopping reads and writes in this class go
        /// through the static ShoppingApi, and CancelAsync aborts this client along with the
        /// others.
        /// </summary>
        private ShoppingListManager ShoppingService
        {
            get;
            set;
        }

        /// <summary>
        /// Lookup client that maps the configured private server id to a host. It is only created
        /// when such an id is set, and CheckForPrivateServer calls it whenever Service is still
        /// null.
        /// </summary>
        private PrivateServerLookup PrivateServer
        {
            get;
            set;
        }

        private EmailManager EmailService
        {
            get;
            set;
        }

        private ErrorReporter ErrorReporter
        {
            get;
            set;
        }

        /// <summary>
        /// Token from the most recent successful login in the main sync worker. All push and pull
        /// calls use it, as does the diagnostic log upload. The login, email and error workers
        /// fetch their own token for each request instead of reading this one.
        /// </summary>
        public string UserToken
        {
            get;
            private set;
        }

        /// <summary>
        /// Main sync worker. It reports progress and supports cancellation, but cancellation is
        /// cooperative: the sync sections stop only where they check CancellationPending.
        /// </summary>
        private BackgroundWorker Worker
        {
            get;
            set;
        }

        private BackgroundWorker LoginWorker
        {
            get;
            set;
        }

        private BackgroundWorker RegisterWorker
        {
            get;
            set;
        }

        private BackgroundWorker EmailWorker
        {
            get;
            set;
        }

        private BackgroundWorker ErrorWorker
        {
            get;
            set;
        }

        private BackgroundWorker MarketWorker
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the shared singleton on every access. Because of that, the lock
        /// (RecipeDataContext.Instance) blocks in this class lock the very same object that Db
        /// refers to.
        /// </summary>
        private RecipeDataContext Db
        {
            get { return RecipeDataContext.Instance; }
        }

        /// <summary>
        /// Lock-protected so that threads calling SynchronizeAsync or the reset methods see the
        /// value the worker thread wrote.
        /// </summary>
        public bool IsRunning
        {
            get
            {
                lock (_IsRunningLock)
                {
                    return _IsRunning;
                }
            }

            set
            {
                lock (_IsRunningLock)
                {
                    _IsRunning = value;
                }
            }
        }

        /// <summary>
        /// Static and shared by every instance. The setter is private, so only the constructor,
        /// CheckForPrivateServer and ResetServerConfiguration change it.
        /// </summary>
        public static string ServerDomain
        {
            get
            {
                lock (_ServerDomainLock)
                {
                    return _ServerDomain;
                }
            }

            private set
            {
                lock (_ServerDomainLock)
                {
                    _ServerDomain = value;
                }
            }
        }

        /// <summary>
        /// The getter and setter both take _DataTypeLock, so readers on other threads get a
        /// consistent value while the sync sections change it.
        /// </summary>
        public SynchronizationDataType DataType
        {
            get
            {
                lock (_DataTypeLock)
                {
                    return _DataType;
                }
            }

            private set
            {
                lock (_DataTypeLock)
                {
                    _DataType = value;
                }
            }
        }

        /// <summary>
        /// True when a private server id was configured at construction or at the last
        /// ResetServerConfiguration call, even if that server has not been resolved yet.
        /// </summary>
        public bool IsUsingPrivateServer
        {
            get;
            private set;
        }

        public static SynchronizationManager Instance
        {
            get; private set;
        }

        /// <summary>
        /// Chooses the endpoints and wires up the workers. With no private server id, every client
        /// is created at once against the public service. Otherwise only the lookup client is
        /// created, and Service stays null until CheckForPrivateServer resolves the host on the
        /// first worker run.
        /// </summary>
        public SynchronizationManager()
        {
            Instance = this;

            if (String.IsNullOrEmpty(UserSettings.Settings.PrivateServerId))
            {
                this.AppendToSyncLog("Syncing with public server");
                this.Service = new SyncManager("https://www.recipesync.example/services/syncmanager5.asmx");
                // Lets the client accept compressed responses from the sync service;
                // CheckForPrivateServer turns on the same option for private servers.
                this.Service.EnableDecompression = true;
                this.ShoppingService = new ShoppingListManager("https://www.recipesync.example/services/shoppinglistmanager.asmx");
                this.EmailService = new EmailManager("https://www.recipesync.example/services/emailmanager.asmx");
                this.ErrorReporter = new ErrorReporter("https://www.recipesync.example/services/errorreporter.asmx");
                SynchronizationManager.ServerDomain = "www.recipesync.example";
                this.IsUsingPrivateServer = false;
            }
            else
            {
                this.PrivateServer = new PrivateServerLookup("https://www.recipesync.example/services/privateserverlookup5.asmx");
                this.IsUsingPrivateServer = true;
            }

            // Only this worker reports progress. Its ProgressChanged and RunWorkerCompleted
            // handlers run through the synchronization context that was current when
            // RunWorkerAsync was called.
            this.Worker = new BackgroundWorker();
            this.Worker.DoWork += HandleWorkerDoWork;
            this.Worker.RunWorkerCompleted += HandleWorkerRunWorkerCompleted;
            this.Worker.ProgressChanged += HandleWorkerProgressChanged;
            this.Worker.WorkerReportsProgress = true;
            this.Worker.WorkerSupportsCancellation = true;

            // The login, register, email and error workers run one request each and report no
            // progress. Their Async methods ignore a new request while the worker is busy.
            this.LoginWorker = new BackgroundWorker();
            this.LoginWorker.DoWork += HandleLoginWorkerDoWork;
            this.LoginWorker.RunWorkerCompleted += HandleLoginWorkerRunWorkerCompleted;
            this.LoginWorker.WorkerSupportsCancellation = true;

            this.RegisterWorker = new BackgroundWorker();
            this.RegisterWorker.DoWork += HandleRegisterWorkerDoWork;
            this.RegisterWorker.RunWorkerCompleted += HandleRegisterWorkerRunWorkerCompleted;
            this.RegisterWorker.WorkerSupportsCancellation = true;

            this.EmailWorker = new BackgroundWorker();
            this.EmailWorker.DoWork += HandleEmailWorkerDoWork;
            this.EmailWorker.RunWorkerCompleted += HandleEmailWorkerRunWorkerCompleted;
            this.EmailWorker.WorkerSupportsCancellation = true;

            this.ErrorWorker = new BackgroundWorker();
            this.ErrorWorker.DoWork += ErrorWorker_DoWork;
            this.ErrorWorker.RunWorkerCompleted += ErrorWorker_RunWorkerCompleted;
            this.ErrorWorker.WorkerSupportsCancellation = true;
        }

        void MarketWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        void MarketWorker_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// Raises the event whether or not a report was actually sent, because the worker stores no
        /// result. Any exception thrown by a subscriber is written to the sync log instead of being
        /// rethrown.
        /// </summary>
        void ErrorWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (this.ErrorReportComplete != null)
                {
                    this.ErrorReportComplete(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                this.AppendToSyncLog("Exception in error reporting", ex);
            }
        }

        /// <summary>
        /// The argument is the two-element object array built by ReportErrorAsync: the message
        /// first, then the console text. A fresh login token is generated for each report. If the
        /// login fails or no server could be resolved, nothing is sent and no error is raised.
        /// </summary>
        void ErrorWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Utility.StartNetworkActivity();
                // Resolves a private server first, so that Service and ErrorReporter exist before
                // they are checked for null.
                this.CheckForPrivateServer();

                if ((this.Service != null) && (this.ErrorReporter != null))
                {
                    // Uses the Facebook token when a Facebook pairing is valid, and the stored
                    // email and password otherwise. The email worker and the main sync worker
                    // choose in the same way.
                    var loginResult = this.IsFacebookLogin 
                        ? this.Service.GenerateLoginTokenFB(this.FacebookHandler.FacebookTokenData.AccessToken, this.FacebookHandler.FacebookTokenData.TokenExpirationUTC) 
                        : this.Service.GenerateLoginToken(UserSettings.Settings.Email, UserSettings.Settings.Password);

                    if (loginResult.Status == LoginTokenStatus.Success)
                    {
                        var args = (object[])e.Argument;
                        var token = loginResult.Token;

                        // Starts the report asynchronously and does not wait for it, so the
                        // finally block ends network activity before the upload has completed.
                        this.ErrorReporter.CreateReportAsync(token, (string)args[0], (string)args[1], null);
                    }
                }
            }
            catch (Exception ex)
            {
                this.AppendToSyncLog("Exception in error worker", ex);
            }
            finally
            {
                // Pairs with StartNetworkActivity above and runs even when the login or the report
                // throws.
                Utility.EndNetworkActivity();
            }
        }

        /// <summary>
        /// Tells the two request kinds apart by result type. A string goes to
        /// ShareLinkGenerationComplete; anything else is treated as an email result. A null result,
        /// which is what a failed login or failed email produces, becomes a GeneratedEmailResult
        /// with Success false. A share-link request that left no result is therefore reported
        /// through EmailGenerationComplete.
        /// </summary>
        private void HandleEmailWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Result is string)
                {
                    var emailUrl = e.Result as string;

                    if (this.ShareLinkGenerationComplete != null)
                    {
                        this.ShareLinkGenerationComplete(emailUrl);
                    }
                }
                else
                {
                    GeneratedEmailResult result = null;

                    if (e.Result == null)
                    {
                        result = new GeneratedEmailResult { Success = false };
                    }
                    else
                    {
                        result = e.Result as GeneratedEmailResult;
                    }

                    if (this.EmailGenerationComplete != null)
                    {
                        this.EmailGenerationComplete(result);
                    }
                }
            }
            catch (Exception ex)
            {
                this.AppendToSyncLog("Exception in email worker complete", ex);
            }
        }

        /// <summary>
        /// The length of the argument array selects the request: one element (the recipe id from
        /// GenerateEmailAsync) builds a self-sent email, and two elements (recipe id and shortened
        /// flag from GenerateShareLinkAsync) request a share URL. The result is left null when the
        /// login fails or the email service reports failure.
        /// </summary>
        private void HandleEmailWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Utility.StartNetworkActivity();
                this.CheckForPrivateServer();

                if ((this.Service != null) && (this.EmailService != null))
                {
                    var loginResult = this.IsFacebookLogin
                        ? this.Service.GenerateLoginTokenFB(this.FacebookHandler.FacebookTokenData.AccessToken, this.FacebookHandler.FacebookTokenData.TokenExpirationUTC)
                        : this.Service.GenerateLoginToken(UserSettings.Settings.Email, UserSettings.Settings.Password);
                    // Every other login status leaves e.Result null, and the completion handler
                    // turns that into a failed email result.
                    if (loginResult.Status == LoginTokenStatus.Success)
                    {
                        var args = (object[])e.Argument;

                        if (args.Length == 1)
                        {
                            var recipeId = (int)args[0];
                            var result = this.EmailService.GenerateSelfSentEmail(loginResult.Token, recipeId);

                            if (result.Success)
                            {
                                var emailResult = new GeneratedEmailResult();
                                emailResult.Success = true;
                                emailResult.Body = result.EmailBody;
                                emailResult.Subject = result.EmailSubject;

                                // Only a successful result is stored; a failed
                                // GenerateSelfSentEmail response is dropped and the result stays
                                // null.
                                e.Result = emailResult;
                            }
                        }
                        else if (args.Length == 2)
                        {
                            var recipeId = (int)args[0];
                            var shortened = (bool)args[1];
                            var shareLinkRequest = new GenerateShareUrlRequest { UserToken = loginResult.Token, RecipeId = recipeId, Shortened = shortened };
                            var result = this.EmailService.GenerateShareUrl(shareLinkRequest);

                            // The GenerateShareUrl response is stored as it is, and the completion
                            // handler checks whether it is a string.
                            e.Result = result;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                this.AppendToSyncLog("Exception in email worker", ex);
            }
            finally
            {
                Utility.EndNetworkActivity();
            }
        }

        /// <summary>
        /// The cast is valid on every path, because HandleRegisterWorkerDoWork assigns a
        /// RegisterResult in every switch case, in the null-service branch and in its catch block.
        /// </summary>
        private void HandleRegisterWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.RegisterComplete != null)
            {
                this.RegisterComplete((RegisterResult)e.Result);
            }
        }

        /// <summary>
        /// The argument array holds first name, last name, email and password, in that order, as
        /// RegisterAsync builds it. The application type from the settings is passed along too.
        /// Unlike the other workers, the catch block records no log entry; it only sets
        /// UnknownError.
        /// </summary>
        private void HandleRegisterWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Utility.StartNetworkActivity();
                this.CheckForPrivateServer();

                if (this.Service != null)
                {
                    var args = (string[])e.Argument;

                    var result = this.Service.RegisterUserEx(args[0], args[1], args[2], args[3], UserSettings.Settings.AppType);

                    switch (result.Status)
                    {
                        case RegisterUserStatus.EmailInUse:
                            Analytics.TrackEvent("register_emailinuse");
                            e.Result = RegisterResult.EmailInUse;
                            break;
                        case RegisterUserStatus.InvalidEmailAddress:
                            Analytics.TrackEvent("register_invalidemail");
                            e.Result = RegisterResult.InvalidEmail;
                            break;
                        case RegisterUserStatus.Success:
                            Analytics.TrackEvent("register_success");
                            e.Result = RegisterResult.Success;
                            // On success the new credentials become the stored login, which the
                            // later sync and email workers read from the settings.
                            UserSettings.Settings.Email = args[2];
                            UserSettings.Settings.Password = args[3];

                            // Removes the local database file after the new account is registered,
                            // once the credentials have been saved.
                            RecipeDataContext.DeleteDbFile();

                            break;
                        case RegisterUserStatus.InvalidPassword:
                            Analytics.TrackEvent("register_invalidpassword");
                            e.Result = RegisterResult.InvalidPassword;
                            break;
                        default:
                            Analytics.TrackEvent("register_unknownerror");
                            e.Result = RegisterResult.UnknownError;
                            break;
                    }
                }
                else
                {
                    e.Result = RegisterResult.InvalidPrivateServer;
                }
            }
            catch
            {
                e.Result = RegisterResult.UnknownError;
            }
            finally
            {
                Utility.EndNetworkActivity();
            }
        }

        /// <summary>
        /// The cast is valid on every path, because HandleLoginWorkerDoWork assigns a LoginResult
        /// in every switch case, in the null-service branch and in its catch block.
        /// </summary>
        private void HandleLoginWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.LoginComplete != null)
            {
                this.LoginComplete((LoginResult)e.Result);
            }
        }

        /// <summary>
        /// The argument array holds the email and the password. When a Facebook pairing is valid,
        /// the Facebook token is used for the call, but on success the email and password passed in
        /// are still written to the settings.
        /// </summary>
        private void HandleLoginWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                Utility.StartNetworkActivity();
                this.CheckForPrivateServer();

                if (this.Service != null)
                {
                    var args = (string[])e.Argument;

                    var result = this.IsFacebookLogin
                        ? this.Service.GenerateLoginTokenFB(this.FacebookHandler.FacebookTokenData.AccessToken, this.FacebookHandler.FacebookTokenData.TokenExpirationUTC)
                        : this.Service.GenerateLoginToken(args[0], args[1]);

                    switch (result.Status)
                    {
                        // A server status of AccountNotActivated is reported to callers as
                        // LoginResult.AccountLocked.
                        case LoginTokenStatus.AccountNotActivated:
                            Analytics.TrackEvent("login_accountinactive");
                            e.Result = LoginResult.AccountLocked;
                            break;
                        case LoginTokenStatus.IncorrectPassword:
                            Analytics.TrackEvent("login_incorrectpassword");
                            e.Result = LoginResult.IncorrectPassword;
                            break;
                        case LoginTokenStatus.Success:
                            Analytics.TrackEvent("login_success");
                            e.Result = LoginResult.Success;
                            UserSettings.Settings.Email = args[0];
                            UserSettings.Settings.Password = args[1];
                            break;
                        case LoginTokenStatus.UnknownEmail:
                            Analytics.TrackEvent("login_unknownemail");
                            e.Result = LoginResult.UnknownEmail;
                            break;
                        default:
                            Analytics.TrackEvent("login_unknownerror");
                            e.Result = LoginResult.UnknownError;
                            break;
                    }
                }
                else
                {
                    e.Result = LoginResult.InvalidPrivateServer;
                }
            }
            catch (Exception ex)
            {
                this.AppendToSyncLog("Error in Login worker", ex);
                e.Result = LoginResult.UnknownError;
            }
            finally
            {
                Utility.EndNetworkActivity();
            }
        }

        /// <summary>
        /// Every ReportProgress call in this class passes a SynchronizationState as the user state,
        /// so the cast always matches what the worker reports.
        /// </summary>
        private void HandleWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.SynchronizationStatusChanged != null)
            {
                this.SynchronizationStatusChanged((SynchronizationState)e.UserState, e.ProgressPercentage);
            }
        }

        /// <summary>
        /// Runs after HandleWorkerDoWork has returned, which sets e.Result on every path. It raises
        /// SynchronizationComplete and then, if an exception was logged during the run, uploads the
        /// sync log on a separate thread so that this handler does not block. FirstSync is cleared
        /// after every completed run, whatever the result.
        /// </summary>
        private void HandleWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var result = (SynchronizationResult)e.Result;

            this.AppendToSyncLog("Sync complete: " + result);

            if (this.SynchronizationComplete != null)
            {
                this.SynchronizationComplete(result);
            }

            if (this.HasErrorDuringSync)
            {
                Console.WriteLine("sending sync log due to error");

                // The thread copies the log text and clears the builder under the log lock. It
                // then asks DiagnosticApi whether this log should be reported, and if so uploads
                // it to the address it was given.
                var logThread = new Thread(new ThreadStart(() =>
                                {
                                    try
                                    {
                                        string logString;
                                        lock (_SyncLogLock)
                                        {
                                            logString = this.SyncLogBuilder.ToString();
                                            // Clearing the builder makes the next AppendToSyncLog
                                            // call start a new session with a new id and an empty
                                            // log.
                                            this.SyncLogBuilder = null;
                                            this.HasErrorDuringSync = false;
                                        }

                                        // Uses the token of the last successful login; if no login
                                        // succeeded, UserToken still holds whatever an earlier run
                                        // set, which may be null.
                                        var reportSyncResponse = DiagnosticApi.ReportSync(this.UserToken);
                                        if(reportSyncResponse.ShouldReport)
                                        {
                                            var wc = new WebClient();
                                            // The AccessToken field of the response is used as the
                                            // upload address, and the log text is sent there with
                                            // an HTTP PUT.
                                            wc.UploadString(new Uri(reportSyncResponse.AccessToken), "PUT", logString);

                                            Console.WriteLine("Sent sync log to server");
                                        }
                                    }
                                    catch (Exception inner)
                                    {
                                        // Upload failures only reach the console; nothing is
                                        // written back into the sync log, which has already been
                                        // cleared.
                                        Console.WriteLine("error sending sync log to server: " + inner.Message);
                                        Console.WriteLine(inner.StackTrace);
                                    }
                                }));

                logThread.Start();
            }

            UserSettings.Settings.FirstSync = false;
        }

        /// <summary>
        /// The argument is the six-element bool array from SynchronizeAsync, in this order: tags,
        /// recipes, menus, schedules, shopping, market purchases. The steps are: check
        /// connectivity, raise SynchronizationStarted, resolve the server, log in, push, then pull.
        /// IsRunning is set before the try block and cleared after the finally block, so it covers
        /// the whole run.
        /// </summary>
        private void HandleWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            this.IsRunning = true;

            try
            {
                var args = (bool[])e.Argument;

                var SyncTags = args[0];
                var SyncRecipes = args[1];
                var SyncMenus = args[2];
                var SyncSchedules = args[3];
                var SyncShopping = args[4];
                var SyncMarketPurchases = args[5];

                // The default result. If the login returns a status that none of the branches
                // below handles, the run ends as UnknownError.
                e.Result = SynchronizationResult.UnknownError;

                this.AppendToSyncLog("Checking for connectivity");

                // Without connectivity the run ends as NoConnection; SynchronizationStarted is not
                // raised and the network activity indicator is not started.
                if (Utility.HasConnectivity())
                {
                    if (this.SynchronizationStarted != null)
                    {
                        this.SynchronizationStarted();
                    }

                    Utility.StartNetworkActivity();
                    // Leaves Service null when the private server lookup fails, which makes the
                    // run end as InvalidPrivateServer.
                    this.CheckForPrivateServer();

                    if (this.Service != null)
                    {
                        this.Worker.ReportProgress(0, SynchronizationState.Login);

                        LoginTokenResult result = null;
                        if (this.IsFacebookLogin)
                        {
                            var token = this.FacebookHandler.FacebookTokenData;
                            Console.WriteLine("e: {0}", token.TokenExpirationUTC);
                            result = this.Service.GenerateLoginTokenFB(token.AccessToken, token.TokenExpirationUTC);
                        }
                        else {
                            result = this.Service.GenerateLoginToken(UserSettings.Settings.Email, UserSettings.Settings.Password);
                        }
                        Console.WriteLine("is fb login: " + IsFacebookLogin.ToString());

                        // On success the token and the user flag are stored for the rest of the
                        // run. For a Facebook login the email returned by the server is saved to
                        // the settings as well.
                        if (result.Status == LoginTokenStatus.Success)
                        {
                            Analytics.TrackEvent("sync_loginsuccess");

                            if (this.IsFacebookLogin)
                            {
                                UserSettings.Settings.FacebookEmail = result.Email;
                            }

                            this.UserToken = result.Token;
                            UserSettings.Settings.UserFlag = result.Flag;

                            Analytics.TrackTimedEvent("full_sync");
                            // Local changes are pushed before anything is pulled, and the pull
                            // only runs when the push returned Success. A cancelled or failed push
                            // therefore ends the run with its own result.
                            e.Result = this.UpdateRemoteFromLocal(SyncTags, SyncRecipes, SyncMenus, SyncSchedules, SyncShopping, SyncMarketPurchases);

                            if ((SynchronizationResult)e.Result == SynchronizationResult.Success)
                            {
                                e.Result = this.UpdateLocalFromRemote(SyncTags, SyncRecipes, SyncMenus, SyncSchedules, SyncShopping, SyncMarketPurchases);
                            }
                            Analytics.EndTimedEvent("full_sync");
                        }
                        else if ((result.Status == LoginTokenStatus.UnknownEmail) || (result.Status == LoginTokenStatus.IncorrectPassword))
                        {
                            e.Result = SynchronizationResult.InvalidCredentials;
                            Analytics.TrackEvent("sync_loginfailed");
                        }
                        else if (result.Status == LoginTokenStatus.UnknownError)
                        {
                            e.Result = SynchronizationResult.UnknownError;
                            Analytics.TrackEvent("sync_unknownerror");
                        }
                        else if (result.Status == LoginTokenStatus.AccountNotActivated)
                        {
                            e.Result = SynchronizationResult.AccountInactive;
                            Analytics.TrackEvent("sync_accountnotactive");
                        }

                        // LastSynchronization only moves forward on a fully successful run;
                        // cancelled, failed and credential-error runs leave it unchanged.
                        if ((e.Result != null) && ((SynchronizationResult)e.Result == SynchronizationResult.Success))
                        {
                            UserSettings.Settings.LastSynchronization = DateTime.Now;
                        }
                    }
                    else
                    {
                        e.Result = SynchronizationResult.InvalidPrivateServer;
                    }
                }
                else
                {
                    e.Result = SynchronizationResult.NoConnection;
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the login, push or pull turns the whole run into
                // UnknownError and is written to the sync log, which also marks the log for
                // upload.
                e.Result = SynchronizationResult.UnknownError;
                this.AppendToSyncLog("Exception in main worker", ex);
            }
            finally
            {
                Utility.EndNetworkActivity();
            }

            this.IsRunning = false;
        }

        /// <summary>
        /// Does nothing once Service exists, whether that is the public client or an already
        /// resolved private one. Otherwise it looks up the configured private server id together
        /// with the application type. On success it builds all four clients against the returned
        /// host. On failure nothing changes and Service stays null, so the next worker run tries
        /// the lookup again.
        /// </summary>
        public void CheckForPrivateServer()
        {
            if (this.Service == null)
            {
                this.AppendToSyncLog("Resolving private server: " + UserSettings.Settings.PrivateServerId);

                var result = this.PrivateServer.GetServerAddress(UserSettings.Settings.PrivateServerId, UserSettings.Settings.AppType);

                if (result.Success)
                {
                    this.AppendToSyncLog("private server looked up");

                    this.Service = new SyncManager(string.Format("http{0}://{1}/services/syncmanager5.asmx", result.Secure ? "s" : "", result.Url));
                    this.Service.EnableDecompression = true;

                    this.ShoppingService = new ShoppingListManager(string.Format("http{0}://{1}/services/shoppinglistmanager.asmx", result.Secure ? "s" : "", result.Url));
                    this.EmailService = new EmailManager(string.Format("http{0}://{1}/services/emailmanager.asmx", result.Secure ? "s" : "", result.Url));
                    this.ErrorReporter = new ErrorReporter(string.Format("http{0}://{1}/services/errorreporter.asmx", result.Secure ? "s" : "", result.Url));
                    SynchronizationManager.ServerDomain = result.Url;

                    // Analytics is only re-initialized when the private server reports a different
                    // analytics id, so repeated resolutions of the same server do not restart it.
                    if (Analytics.AppId != result.AnalyticsId)
                    {
                        Analytics.AppId = result.AnalyticsId;
                        Analytics.PerformanceReportingId = result.PerformanceReportingId;
                        Analytics.Initialize();

                        this.AppendToSyncLog("Setting analytics ID to " + result.AnalyticsId);
                    }

                    if (this.PrivateServerResolved != null)
                    {
                        this.PrivateServerResolved(this, EventArgs.Empty);
                    }

                    this.AppendToSyncLog("Private server found: " + result.Url);
                }
            }
        }

        /// <summary>
        /// Pushes local changes in this order: tag cleanup, recipes and then their images, related
        /// recipes, menus, schedules and shopping items. Recipes go first so that the later
        /// sections can read server ids that were assigned in this same run. Each section has its
        /// own try/catch, so a failure is logged and the next section still runs. The result is
        /// Success unless the outer catch fires, and it is Cancelled whenever cancellation is
        /// pending at the end.
        /// </summary>
        private SynchronizationResult UpdateRemoteFromLocal(bool SyncTags, bool SyncRecipes, bool SyncMenus, bool SyncSchedules, bool SyncShopping, bool SyncMarketPurchases)
        {
            var retVal = SynchronizationResult.UnknownError;

            Worker.ReportProgress(0, SynchronizationState.UpdatingServer);

            // Set by any section that sent data, and used only to record a single analytics event
            // at the end.
            bool hasUploads = false;

            try
            {
                if (SyncTags && !Worker.CancellationPending)
                {
                    try
                    {
                        // CleanupTags returns true when it removed duplicate tags, and only then
                        // is a log line written.
                        if (RecipeDataContext.Instance.CleanupTags())
                        {
                            AppendToSyncLog("Cleaned duplicate tags from local db");
                        }
                    }
                    catch(Exception ex)
                    {
                        this.AppendToSyncLog("Error in tag cleanup", ex);
                    }
                }

                #region Recipes

                try
                {
                    // Connectivity is checked again for each section, so a connection lost partway
                    // through skips the remaining sections instead of failing every call.
                    if (!this.Worker.CancellationPending && SyncRecipes && Utility.HasConnectivity())
                    {
                        var localRecipes = Db.GetRecipesForSync();

                        if (localRecipes.Count > 0)
                        {
                            // Building the request stops as soon as cancellation is pending, but
                            // the entries collected so far are still sent.
                            DataType = SynchronizationDataType.Recipes;

                            var syncData = new List<RecipeSync>();
                            foreach (var localRecipe in localRecipes)
                            {
                                if (Worker.CancellationPending)
                                {
                                    break;
                                }

                                // A deleted recipe is sent with nothing but its ids and the Delete
                                // flag; its content is not uploaded.
                                if (localRecipe.DeletedLocally)
                                {
                                    var recipeSync = new RecipeSync();
                                    recipeSync.ClientId = localRecipe.Id;
                                    recipeSync.ServerId = localRecipe.RemoteId;
                                    recipeSync.Delete = true;
                                    syncData.Add(recipeSync);
                                }
                                else
                                {
                                    var newOrChanged = new RecipeSync();
                                    newOrChanged.ClientId = localRecipe.Id;
                                    // A RemoteId of -1 marks a recipe that has never been
                                    // uploaded, so it is flagged IsNew and sent without a server
                                    // id. Groups, ingredients and directions use -1 for the same
                                    // purpose, while tags and menus use 0.
                                    if (localRecipe.RemoteId != -1) { newOrChanged.ServerId = localRecipe.RemoteId; } else { newOrChanged.IsNew = true; }
                                    // Recipe timestamps are converted to UTC before they are sent;
                                    // menus and schedules send their local dates unconverted.
                                    newOrChanged.ClientCreated = localRecipe.Created.ToUniversalTime();
                                    newOrChanged.ClientLastModified = localRecipe.LastModified.ToUniversalTime();
                                    newOrChanged.ActiveTime = localRecipe.ActiveTime;
                                    newOrChanged.Description = localRecipe.Description;
                                    newOrChanged.Favorite = localRecipe.Favorite;
                                    newOrChanged.Note = localRecipe.Note;
                                    newOrChanged.Title = localRecipe.Title;
                                    newOrChanged.TotalTime = localRecipe.TotalTime;
                                    newOrChanged.Yield = localRecipe.Yield;

                                    newOrChanged.Url = localRecipe.OriginalUrl;
                                    newOrChanged.Source = localRecipe.Source;

                                    var ingredients = new List<IngredientSyncGroup>();
                                    foreach (var localGroup in localRecipe.IngredientGroups)
                                    {
                                        var isg = new IngredientSyncGroup();
                                        isg.ClientId = localGroup.Id;
                                        if (localGroup.RemoteId != -1) { isg.ServerId = localGroup.RemoteId; }
                                        isg.DisplayOrder = localGroup.DisplayOrder;
                                        isg.Title = localGroup.Title;

                                        var inners = new List<IngredientSync>();
                                        foreach (var localIng in localGroup.Ingredients)
                                        {
                                            var ins = new IngredientSync();
                                            ins.ClientId = localIng.Id;
                                            if (localIng.RemoteId != -1) { ins.ServerId = localIng.RemoteId; }
                                            ins.DisplayOrder = localIng.DisplayOrder;
                                            ins.Quantity = localIng.Quantity;
                                            ins.Text = localIng.Text;
                                            // The parser ids are only sent when positive. The pull
                                            // side stores -1 when the server has no id, so -1 and
                                            // 0 both mean that no id is set.
                                            if (localIng.ParserIngredientVariationId > 0)
                                            {
                                                ins.ParserVariationId = localIng.ParserIngredientVariationId;
                                            }
                                            if (localIng.ParserMeasurementId > 0)
                                            {
                                                ins.ParserMeasurementId = localIng.ParserMeasurementId;
                                            }

                                            inners.Add(ins);
                                        }

                                        isg.Ingredients = inners.ToArray();
                                        ingredients.Add(isg);
                                    }
                                    newOrChanged.Ingredients = ingredients.ToArray();

                                    var directions = new List<DirectionSyncGroup>();
                                    foreach (var localGroup in localRecipe.DirectionGroups)
                                    {
                                        var dsg = new DirectionSyncGroup();
                                        dsg.ClientId = localGroup.Id;
                                        if (localGroup.RemoteId != -1) { dsg.ServerId = localGroup.RemoteId; }
                                        dsg.DisplayOrder = localGroup.DisplayOrder;
                                        dsg.Title = localGroup.Title;

                                        var inners = new List<DirectionSync>();
                                        foreach (var localDir in localGroup.Directions)
                                        {
                                            var ds = new DirectionSync();
                                            ds.ClientId = localDir.Id;
                                            if (localDir.RemoteId != -1) { ds.ServerId = localDir.RemoteId; }
                                            ds.DisplayOrder = localDir.DisplayOrder;
                                            ds.Text = localDir.Text;

                                            inners.Add(ds);
                                        }

                                        dsg.Directions = inners.ToArray();
                                        directions.Add(dsg);
                                    }
                                    newOrChanged.Directions = directions.ToArray();

                                    var tags = new List<TagSync>();
                                    foreach (var localItemTag in localRecipe.Tags)
                                    {
                                        var localTag = localItemTag.Tag;
                                        var ts = new TagSync();
                                        ts.ClientId = localTag.Id;
                                        if (localTag.RemoteId != 0) { ts.ServerId = localTag.RemoteId; }
                                        ts.Text = localTag.Text;

                                        tags.Add(ts);
                                    }
                                    newOrChanged.Tags = tags.ToArray();

                                    syncData.Add(newOrChanged);
                                }
                            }

                            // Sends syncData in slices of ten. For 23 entries, index 0, 1 and 2
                            // take entries 0–9, 10–19 and 20–22; index 3 yields an empty slice and
                            // the loop ends. Progress is measured against the full count of local
                            // recipes.
                            int index = 0;
                            int stride = 10;
                            int totalProcessed = 0;
                            while (true)
                            {
                                var subset = syncData.Skip(index * stride).Take(stride).ToList();
                                if (subset.Count == 0)
                                {
                                    break;
                                }

                                // The response holds one result per recipe sent, each carrying the
                                // ClientId it was sent with; that is how the loop below finds the
                                // matching local row.
                                var result = this.Service.ModifyRecipes(this.UserToken, subset.ToArray());

                                // The batch spans the whole slice, and each recipe result gets its
                                // own transaction inside it. A recipe that failed on the server
                                // still opens and commits an empty transaction.
                                Db.BeginModificationBatch();
                                foreach (var recipe in result.Results)
                                {
                                    Db.BeginTransaction();

                                    if (recipe.Success)
                                    {
                                        lock (RecipeDataContext.Instance)
                                        {
                                            // Matches the server result back to the local recipe
                                            // through its client id, which is the local row id
                                            // that was sent.
                                            var r = localRecipes.SingleOrDefault(rec => rec.Id == recipe.Recipe.ClientId);

                                            if (r != null)
                                            {
                                                if (recipe.Recipe.Delete)
                                                {
                                                    // A deletion the server confirmed removes the
                                                    // recipe's local rows, found by remote id.
                                                    DeleteRecipe(r.RemoteId);
                                                }
                                                else
                                                {
                                                    if (recipe.Recipe.ServerId.HasValue)
                                                    {
                                                        r.RemoteId = recipe.Recipe.ServerId.Value;
                                                    }

                                                    // A recipe whose image is still waiting to upload
                                                    // stays marked as modified; the image upload below
                                                    // clears the flag once the server has stored the
                                                    // image.
                                                    if (!r.ImageModifiedLocally)
                                                        r.ModifiedLocally = false;

                                                    // Copies the server ids that were assigned to groups
                                                    // and ingredients onto the local rows, matching each
                                                    // by the client id it was sent with, so later pushes
                                                    // send them as updates rather than new rows.
                                                    foreach (var isg in recipe.Recipe.Ingredients)
                                                    {
                                                        var ig = r.IngredientGroups.SingleOrDefault(i => i.Id == isg.ClientId);

                                                        if (ig != null)
                                                        {
                                                            if (isg.ServerId.HasValue)
                                                            {
                                                                ig.RemoteId = isg.ServerId.Value;
                                                                this.Db.Update(ig);
                                                            }
                                                        }

                                                        foreach (var ins in isg.Ingredients)
                                                        {
                                                            var i = ig.Ingredients.SingleOrDefault(ing => ing.Id == ins.ClientId);

                                                            if (i != null)
                                                            {
                                                                if (ins.ServerId.HasValue)
                                                                {
                                                                    i.RemoteId = ins.ServerId.Value;
                                                                    this.Db.Update(i);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    foreach (var dsg in recipe.Recipe.Directions)
                                                    {
                                                        var dg = r.DirectionGroups.SingleOrDefault(d => d.Id == dsg.ClientId);

                                                        if (dg != null)
                                                        {
                                                            if (dsg.ServerId.HasValue)
                                                            {
                                                                dg.RemoteId = dsg.ServerId.Value;
                                                                this.Db.Update(dg);
                                                            }
                                                        }

                                                        foreach (var ds in dsg.Directions)
                                                        {
                                                            var d = dg.Directions.SingleOrDefault(dir => dir.Id == ds.ClientId);

                                                            if (d != null)
                                                            {
                                                                if (ds.ServerId.HasValue)
                                                                {
                                                                    d.RemoteId = ds.ServerId.Value;
                                                                    this.Db.Update(d);
                                                                }
                                                            }
                                                        }
                                                    }

                                                    foreach (var ts in recipe.Recipe.Tags)
                                                    {
                                                        // Tags are looked up in the whole Tag table by
                                                        // client id, because a tag row can be shared by
                                                        // several recipes and menus.
                                                        var t = RecipeDataContext.Instance.Table<Tag>().SingleOrDefault(tag => tag.Id == ts.ClientId.Value);

                                                        if (t != null)
                                                        {
                                                            if (ts.ServerId.HasValue)
                                                            {
                                                                t.RemoteId = ts.ServerId.Value;
                                                                this.Db.Update(t);
                                                            }
                                                        }
                                                    }

                                                    this.Db.Update(r);
                                                }
                                            }
                                        }
                                    }

                                    Db.Commit();
                                }
                                Db.CommitModificationBatch();

                                totalProcessed += subset.Count;

                                this.Worker.ReportProgress(this.CalcPercentage(totalProcessed, localRecipes.Count), SynchronizationState.UpdatingServer);

                                index++;
                            }

                            // Set once the recipe batches have been sent, even when some
                            // individual results failed.
                            hasUploads = true;

                            // Images are sent in a second pass, after the recipe batches, so that
                            // new recipes already have the server id that the upload needs.
                            var recipesWithImagesToUpload = localRecipes.Where(r => !r.DeletedLocally && r.ImageModifiedLocally).ToList();

                            if (recipesWithImagesToUpload.Count > 0)
                            {
                                DataType = SynchronizationDataType.RecipeImages;
                                Worker.ReportProgress(0, SynchronizationState.UpdatingServer);

                                int progress = 0;
                                this.AppendToSyncLog("{0} recipes with images to upload", recipesWithImagesToUpload.Count);

                                foreach (var r in recipesWithImagesToUpload)
                                {
                                    try
                                    {
                                        this.AppendToSyncLog("loading image data");

                                        byte[] data = null;
                                        try
                                        {
                                            data = ImageDownloader.GetBytesForLocalImage(r.Id);
                                        }
                                        catch
                                        {
                                        }

                                        // An image is uploaded only when its bytes could be read
                                        // and the recipe has a positive server id. When the bytes
                                        // could not be read, the pending flag is cleared so the
                                        // upload is not tried again. When the recipe has no server
                                        // id yet, the flags stay set and the next sync tries
                                        // again.
                                        if (data != null && r.RemoteId > 0)
                                        {
                                            this.AppendToSyncLog("{0} bytes to upload for image", data.Length);

                                            // An empty or null path means the upload did not
                                            // succeed; the recipe keeps its flags and is retried
                                            // on the next sync.
                                            var serverPath = this.Service.UploadImageForRecipe(UserToken, r.RemoteId, data);

                                            this.AppendToSyncLog("path after download: {0}", serverPath);

                                            if (!string.IsNullOrEmpty(serverPath))
                                            {
                                                r.ImageUrl = serverPath;
                                                r.ImageModifiedLocally = false;

                                                r.ModifiedLocally = false;

                                                lock (RecipeDataContext.Instance)
                                                    RecipeDataContext.Instance.Update(r);

                                                // invalidate the local cached thumbnail,
                                                // the updated image will be downloaded when needed later on
                                                ImageDownloader.DeleteLocalImage(r.Id);
                                            }
                                        }
                                        else if (data == null)
                                        {
                                            r.ImageModifiedLocally = false;
                                            
                                            lock (RecipeDataContext.Instance)
                                                RecipeDataContext.Instance.Update(r);
                                        }

                                        // Counts every recipe that was attempted, uploaded or not,
                                        // so the progress still reaches 100 when some images are
                                        // skipped.
                                        progress++;

                                        this.Worker.ReportProgress(this.CalcPercentage(progress, recipesWithImagesToUpload.Count), SynchronizationState.UpdatingServer);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A failure for one image is logged, and the loop moves on
                                        // to the next recipe.
                                        this.AppendToSyncLog("Error uploading image for recipe remote id: " + r.RemoteId, ex);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.AppendToSyncLog("Error syncing recipes to server", ex);
                }

                #endregion

                // Related recipes are sent whenever recipes are synced. This section does not
                // check connectivity itself and relies on the recipe push that ran just before it.
                try
                {
                    if (!this.Worker.CancellationPending && SyncRecipes)
                    {
                        var relatedsToSync = Db.GetRelatedRecipesForSync();
                        if (relatedsToSync.Count > 0)
                        {
                            DataType = SynchronizationDataType.Recipes;
                            // Loads the recipes at both ends of each link, so that local recipe
                            // ids can be turned into the server ids the service expects.
                            var recipesInRelateds = Db.GetRecipesForRelatedSync(relatedsToSync);

                            var syncData = new List<RelatedRecipeSync>();
                            foreach (var related in relatedsToSync)
                            {
                                if (Worker.CancellationPending)
                                {
                                    break;
                                }

                                if (related.DeletedLocally)
                                {
                                    var relatedSync = new RelatedRecipeSync();
                                    relatedSync.ClientId = related.Id;
                                    relatedSync.ServerId = related.RemoteId;
                                    relatedSync.Delete = true;
                                    syncData.Add(relatedSync);
                                }
                                else
                                {
                                    var newOrChanged = new RelatedRecipeSync();
                                    newOrChanged.ClientId = related.Id;
                                    // A related link counts as uploaded when its RemoteId is
                                    // positive, a different test from the -1 used for recipes.
                                    if (related.RemoteId > 0) { newOrChanged.ServerId = related.RemoteId; }
                                    newOrChanged.LinkedRecipeClientId = related.LinkedRecipeId;
                                    
                                    // Takes the server id of the linked recipe from the recipes
                                    // loaded above; recipes created in this run already carry the
                                    // server id written back by the recipe batches.
                                    newOrChanged.LinkedRecipeServerId =
                                        recipesInRelateds.SingleOrDefault(r => r.Id == related.LinkedRecipeId).RemoteId;
                                    newOrChanged.RecipeClientId = related.RecipeId;
                                    
                                    newOrChanged.RecipeServerId =
                                        recipesInRelateds.SingleOrDefault(r => r.Id == related.RecipeId).RemoteId;
                                    syncData.Add(newOrChanged);
                                }
                            }

                            int index = 0;
                            int stride = 10;

                            int progress = 0;
                            while (true)
                            {
                                var subset = syncData.Skip(index * stride).Take(stride).ToList();
                                if (subset.Count == 0)
                                {
                                    break;
                                }

                                var result = this.Service.ModifyRelatedRecipes(this.UserToken, subset.ToArray());
                                Db.BeginModificationBatch();
                                foreach (var relatedResult in result.Results)
                                {
                                    if (relatedResult.Success)
                                    {
                                        var related = relatedsToSync.SingleOrDefault(rec => rec.Id == relatedResult.ClientId);
                                        if (related != null)
                                        {
                                            // A confirmed deletion removes the local link row;
                                            // otherwise the server id is stored and the modified
                                            // flag is cleared.
                                            if (relatedResult.Delete)
                                            {
                                                lock (RecipeDataContext.Instance)
                                                {
                                                    Db.Delete(related);
                                                }
                                            }
                                            else
                                            {
                                                related.RemoteId = relatedResult.ServerId;
                                                related.ModifiedLocally = false;
                                                lock (RecipeDataContext.Instance)
                                                    Db.Update(related);

                                            }
                                        }
                                    }

                                    
                                }

                                Db.CommitModificationBatch();
                                progress += subset.Count;
                                this.Worker.ReportProgress(this.CalcPercentage(progress, relatedsToSync.Count), SynchronizationState.UpdatingServer);
                                index++;
                            }



                            hasUploads = true;
                        }

                    }
                }
                catch (Exception ex)
                {
                    this.AppendToSyncLog("Error syncing related recipes to server", ex);
                }


                DataType = SynchronizationDataType.None;

                #region Menus

                try
                {
                    // Menus follow recipes because each menu entry refers to its recipes by their
                    // server ids.
                    if (!this.Worker.CancellationPending && SyncMenus && Utility.HasConnectivity())
                    {
                        var localMenus = Db.GetMenusForSync();

                        if (localMenus.Count > 0)
                        {
                            DataType = SynchronizationDataType.Menus;

                            var syncData = new List<MenuSync>();

                            foreach (var localMenu in localMenus)
                            {
                                if (Worker.CancellationPending)
                                {
                                    break;
                                }

                                if (localMenu.DeletedLocally)
                                {
                                    var menuSync = new MenuSync();
                                    menuSync.ClientId = localMenu.Id;
                                    menuSync.ServerId = localMenu.RemoteId;
                                    menuSync.Delete = true;
                                    syncData.Add(menuSync);
                                }
                                else
                                {
                                    var newOrChanged = new MenuSync();
                                    newOrChanged.ClientId = localMenu.Id;
                                    // Menus use a RemoteId of 0 to mean "not uploaded yet".
                                    if (localMenu.RemoteId != 0) { newOrChanged.ServerId = localMenu.RemoteId; }
                                    newOrChanged.ClientCreated = localMenu.Created;
                                    newOrChanged.Note = localMenu.Note;
                                    newOrChanged.Title = localMenu.Title;
                                    newOrChanged.ClientLastModified = localMenu.LastModified;
                                    var multipliers = new List<string>();
                                    var recipes = new List<int>();
                                    // Recipes and multipliers are sent as two parallel arrays in
                                    // display order: element i of Multipliers belongs to element i
                                    // of Recipes. When menus are pulled, that position becomes the
                                    // display order again.
                                    foreach (var localMenuRecipe in localMenu.MenuRecipes.OrderBy(mrec => mrec.DisplayOrder))
                                    {
                                        multipliers.Add(localMenuRecipe.Multiplier);
                                        // Sends the recipe's server id. A recipe that has never
                                        // been uploaded still has -1 here.
                                        recipes.Add(localMenuRecipe.Recipe.RemoteId);
                                    }
                                    
                                    newOrChanged.Multipliers = multipliers.ToArray();
                                    newOrChanged.Recipes = recipes.ToArray();

                                    var tags = new List<TagSync>();
                                    foreach (var localItemTag in localMenu.Tags)
                                    {
                                        var localTag = localItemTag.Tag;
                                        var ts = new TagSync();
                                        ts.ClientId = localTag.Id;
                                        if (localTag.RemoteId != 0) { ts.ServerId = localTag.RemoteId; }
                                        ts.Text = localTag.Text;

                                        tags.Add(ts);
                                    }
                                    newOrChanged.Tags = tags.ToArray();

                                    syncData.Add(newOrChanged);
                                }

                            }

                            int index = 0;
                            int stride = 10;
                            int progress = 0;
                            while (true)
                            {
                                var subset = syncData.Skip(index * stride).Take(stride).ToList();
                                if (subset.Count == 0)
                                {
                                    break;
                                }

                                var result = this.Service.ModifyMenus(this.UserToken, subset.ToArray());

                                Db.BeginModificationBatch();
                                foreach (var menu in result.Results)
                                {
                                    if (menu.Success)
                                    {
                                        var m = localMenus.SingleOrDefault(menuP => menuP.Id == menu.ClientId);
                                        if (m != null)
                                        {
                                            if (menu.Delete)
                                            {
                                                lock (RecipeDataContext.Instance)
                                                {
                                                    Db.Delete(m);
                                                }
                                            }
                                            else
                                            {
                                                m.RemoteId = menu.ServerId;
                                                m.ModifiedLocally = false;

                                                lock (RecipeDataContext.Instance)
                                                {
                                                    Db.Update(m);

                                                    // The server ids of the menu's tags are written back
                                                    // in a single transaction, still under the lock
                                                    // taken for the menu update.
                                                    Db.BeginTransaction();
                                                    foreach (var ts in menu.Tags)
                                                    {
                                                        var t = RecipeDataContext.Instance.Table<Tag>().SingleOrDefault(tag => tag.Id == ts.ClientId.Value);

                                                        if (t != null)
                                                        {
                                                            if (ts.ServerId.HasValue)
                                                            {
                                                                t.RemoteId = ts.ServerId.Value;
                                                                this.Db.Update(t);
                                                            }
                                                        }
                                                    }
                                                    Db.Commit();
                                                }

                                            }
                                        }
                                    }
                                }
                                Db.CommitModificationBatch();

                                progress += subset.Count;
                                this.Worker.ReportProgress(this.CalcPercentage(progress, localMenus.Count), SynchronizationState.UpdatingServer);
                                index++;
                            }

                            hasUploads = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.AppendToSyncLog("Error in update remote menus from local", ex);
                }

                DataType = SynchronizationDataType.None;

                #endregion

                #region CookingSchedule

                try
                {
                    // Schedules come after recipes and menus because an entry may point to either
                    // of them by server id.
                    if (!this.Worker.CancellationPending && SyncSchedules && Utility.HasConnectivity())
                    {
                        var localSchedule = Db.GetCookingSchedulesForSync();

                        if (localSchedule.Count > 0)
                        {
                            DataType = SynchronizationDataType.CookingSchedule;

                            var syncData = new List<CookingScheduleSync>();
                            foreach (var localCS in localSchedule)
                            {
                                if (Worker.CancellationPending)
                                {
                                    break;
                                }

                                // Schedules use a Deleted flag instead of DeletedLocally, and
                                // deletions carry the Meal value along with the ids.
                                if (localCS.Deleted)
                                {
                                    var csSync = new CookingScheduleSync();
                                    csSync.ClientId = localCS.Id;
                                    csSync.ServerId = localCS.RemoteId;
                                    csSync.Delete = true;

                                    csSync.Meal = localCS.Meal;

                                    syncData.Add(csSync);
                                }
                                else
                                {
                                    var newOrChanged = new CookingScheduleSync();
                                    newOrChanged.ClientId = localCS.Id;
                                    if (localCS.RemoteId != -1) { newOrChanged.ServerId = localCS.RemoteId; }
                                    newOrChanged.ClientCreated = localCS.Created;
                                    newOrChanged.Date = localCS.Date;
                                    newOrChanged.Meal = localCS.Meal;

                                    // A display order of 0 is not sent.
                                    if (localCS.DisplayOrder != 0)
                                    {
                                        newOrChanged.DisplayOrder = localCS.DisplayOrder;
                                    }

                                    // An entry refers to a recipe, a menu or free text, tested in
                                    // that order. With RecipeId 0 and MenuId 5, the server id of
                                    // menu 5 is sent; with RecipeId 3, the recipe wins even if
                                    // MenuId is also set.
                                    if (localCS.RecipeId > 0)
                                    {
                                        newOrChanged.RecipeId = localCS.Recipe.RemoteId;
                                    }
                                    else if (localCS.MenuId > 0)
                                    {
                                        newOrChanged.MenuId = localCS.Menu.RemoteId;
                                    }
                                    else if (!String.IsNullOrEmpty(localCS.Text))
                                    {
                                        newOrChanged.Text = localCS.Text;
                                    }
                                    syncData.Add(newOrChanged);
                                }
                            }

                            {
                                // The braces only limit the scope of the batching variables; the
                                // loop works like the recipe and menu batches above.
                                int index = 0;
                                int stride = 10;
                                int progress = 0;
                                while (true)
                                {
                                    var subset = syncData.Skip(index * stride).Take(stride).ToList();
                                    if (subset.Count == 0)
                                    {
                                        break;
                                    }

                                    var result = this.Service.ModifySchedules(this.UserToken, subset.ToArray());

                                    Db.BeginModificationBatch();
                                    foreach (var cs in result.Results)
                                    {
                                        if (cs.Success)
                                        {
                                            var c = localSchedule.SingleOrDefault(crs => crs.Id == cs.ClientId);
                                            if (c != null)
                                            {
                                                if (cs.Delete)
                                                {

                                                    lock (RecipeDataContext.Instance)
                                                    {
                                                        Db.Delete(c);
                                                    }
                                                }
                                                else
                                                {
                                                    // The server id is stored and the modified flag
                                                    // cleared, so the entry is no longer picked up by
                                                    // GetCookingSchedulesForSync.
                                                    c.RemoteId = cs.ServerId;
                                                    c.ModifiedLocally = false;

                                                    lock (RecipeDataContext.Instance)
                                                        Db.Update(c);
                                                }
                                            }
                                        }
                                    }
                                    Db.CommitModificationBatch();

                                    progress += subset.Count;
                                    this.Worker.ReportProgress(this.CalcPercentage(progress, localSchedule.Count), SynchronizationState.UpdatingServer);
                                    index++;
                                }
                            }

                            hasUploads = true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    this.AppendToSyncLog("Error in updating server schedules from local", ex);
                }

                DataType = SynchronizationDataType.None;

                #endregion

                #region ShoppingList

                try
                {
                    // Shopping items are sent per list, in slices of ten, through ShoppingApi;
                    // each response may also carry the server id of the list itself.
                    if (!this.Worker.CancellationPending && SyncShopping && Utility.HasConnectivity())
                    {
                        var localShoppingLists = Db.GetShoppingListsForSync();

                        if(localShoppingLists != null)
                        {
                            DataType = SynchronizationDataType.ShoppingList;

                            // Items for all lists are loaded in one query and then split by
                            // ShoppingListClientId for each list.
                            var localShoppingListItems = Db.GetShoppingListItemsForSync(localShoppingLists);
                            
                            // index counts items sent across all lists and is used only for
                            // progress; j counts the slices within the current list.
                            int index = 0;
                            int stride = 10;

                            foreach(var list in localShoppingLists) {
                                var itemsForList = localShoppingListItems.Where(i => i.ShoppingListClientId == list.Id).ToList();
                                if(itemsForList.Count > 0) {
                                    int j = 0;
                                    while(true) {
                                        var subset = itemsForList.Skip(j * stride).Take(stride).ToList();
                                        if(subset.Count == 0) {
                                            break;
                                        }
                                        
                                        try {
                                            // The nested try blocks keep three failures apart in
                                            // the log: a failed request, a failed local commit and
                                            // a failed single item. In every case the loop moves
                                            // on to the next slice.
                                            var items = ShoppingApi.UpdateShoppingItems(UserToken, list, subset);
                                            try {
                                                if(items.ShoppingListServerId != null) {
                                                    lock(RecipeDataContext.Instance) {
                                                        // Adopts the server id of the list when it differs,
                                                        // which also covers a list the server has just
                                                        // created.
                                                        if(list.RemoteId != items.ShoppingListServerId.Value) {
                                                            list.RemoteId = items.ShoppingListServerId.Value;
                                                            Db.Update(list);
                                                        }
                                                        Db.BeginModificationBatch();
                                                        Db.BeginTransaction();
                                                        foreach(var item in items.Items) {
                                                            try {
                                                                var local = subset.SingleOrDefault(i => i.Id == item.ClientId);

                                                                if(local != null) {
                                                                    // An item the server reports as deleted is removed
                                                                    // locally. A successful item has its modified flag
                                                                    // cleared and takes whatever server id and
                                                                    // timestamps came back.
                                                                    if(item.Delete) {
                                                                        Db.Delete(local);
                                                                    } else if(item.Success) {
                                                                        local.ModifiedLocally = false;

                                                                        if(item.ServerId != null) {
                                                                            local.RemoteId = item.ServerId.Value;
                                                                        }
                                                                        if(item.ServerCreated.HasValue) {
                                                                            local.ServerCreated = item.ServerCreated.Value;
                                                                        }
                                                                        if(item.ServerLastModified.HasValue) {
                                                                            local.ServerLastModified = item.ServerLastModified.Value;
                                                                        }

                                                                        Db.Update(local);
                                                                    }
                                                                }
                                                            } catch (Exception ex) {
                                                                AppendToSyncLog("error updating a shopping item (server id: " + item.ServerId + ") in updateshoppingitems", ex);
                                                            }
                                                        }
                                                        Db.Commit();
                                                        Db.CommitModificationBatch();
                                                    }
                                                }
                                            } catch (Exception ex) {
                                                AppendToSyncLog("error in updateshoppingitems db commit", ex);
                                            }
                                        } catch (Exception ex) {
                                            AppendToSyncLog("error in updateshoppingitems format", ex);
                                        }

                                        // Progress is cumulative across lists: with 25 pending
                                        // items in total, the first slice reports 10 of 25, or 40
                                        // percent.
                                        index += subset.Count;
                                        j += 1;

                                        this.Worker.ReportProgress(this.CalcPercentage(index, localShoppingListItems.Count), SynchronizationState.UpdatingServer);
                                    }
                                }
                                else if(itemsForList.Count == 0 && list.RemoteId <= 0) {
                                    try {
                                        var items = ShoppingApi.UpdateShoppingItems(UserToken, list, new List<ShoppingListItem>());
                                        try {
                                            if(items.ShoppingListServerId != null) {
                                                lock(RecipeDataContext.Instance) {
                                                   if(list.RemoteId != items.ShoppingListServerId.Value) {
                                                        list.RemoteId = items.ShoppingListServerId.Value;
                                                        Db.Update(list);
                                                   }
                                                }
                                            }
                                        } catch (Exception ex) {
                                            AppendToSyncLog("error in updateshoppingitems (empty) db commit", ex);
                                        }
                                    } catch (Exception ex) {
                                        AppendToSyncLog("error in updateshoppingitems (empty) format", ex);
                                    }
                                }
                            }
                        }

                        // Reports 100 once the shopping section finishes, even when there were no
                        // lists to send.
                        this.Worker.ReportProgress(100, SynchronizationState.UpdatingServer);
                    }
                }
                catch (Exception ex)
                {
                    this.AppendToSyncLog("Error updating server shopping from local", ex);
                }

                DataType = SynchronizationDataType.None;

                if (hasUploads)
                {
                    Analytics.TrackEvent("sync_updateserverfromdevice");
                }

                // Success here means the push got through all the sections. Failures inside a
                // section were logged, and that logged error causes the sync log to be uploaded
                // later.
                retVal = SynchronizationResult.Success;

                #endregion
            }
            catch (Exception ex)
            {
                this.AppendToSyncLog("Error in UpdateRemoteFromLocal", ex);
                retVal = SynchronizationResult.UnknownError;
            }

            // A pending cancellation takes precedence over Success or UnknownError and becomes the
            // result that HandleWorkerDoWork sees.
            if (Worker.CancellationPending)
            {
                retVal = SynchronizationResult.Cancelled;
            }

            return retVal;
        }

        /// <summary>
        /// Works in floating point and rounds down: 7 of 30 gives 23.33, which becomes 23, and 10
        /// of 10 gives exactly 100.
        /// </summary>
        private int CalcPercentage(float current, float total)
        {
            return (int)Math.Floor(current / total * 100);
        }

        /// <summary>
        /// The sync worker always pulls with progress reporting switched on.
        /// </summary>
        private SynchronizationResult UpdateLocalFromRemote(bool SyncTags, bool SyncRecipes, bool SyncMenus, bool SyncSchedules, bool SyncShopping, bool SyncMarketPurchases)
        {
            return this.UpdateLocalFromRemote(true, SyncTags, SyncRecipes, SyncMenus, SyncSchedules, SyncShopping, SyncMarketPurchases);
        }

        /// <summary>
        /// Asks HasUpdates with the recipe, menu and schedule tokens. If any of those types has
        /// updates and is enabled, it pulls recipes, related recipes, menus and schedules, and then
        /// cleans up tags. Shopping is checked separately in every case. Each type is fetched in
        /// pages of ten, and its token is saved after every page, so an interrupted pull resumes
        /// after the last page that was applied. If an exception reaches the outer catch, the
        /// result stays NoUpdates.
        /// </summary>
        private SynchronizationResult UpdateLocalFromRemote(bool reportProgress, bool SyncTags, bool SyncRecipes, bool SyncMenus, bool SyncSchedules, bool SyncShopping, bool SyncMarketPurchases)
        {
            var retVal = SynchronizationResult.NoUpdates;

            if (reportProgress)
                this.Worker.ReportProgress(0, SynchronizationState.CheckForUpdates);

            try
            {
                // Records whether anything was pulled, only to decide on the analytics event at
                // the end.
                var result = false;

                var hasUpdateResult = Service.HasUpdates(this.UserToken, UserSettings.Settings.RecipeSynchronizationToken, UserSettings.Settings.MenuSynchronizationToken, UserSettings.Settings.ScheduleSynchronizationToken);

                if (hasUpdateResult.HasUpdates)
                {
                    // A type with updates is only pulled when its flag is enabled; updates that
                    // exist only for disabled types skip this whole block.
                    if ((hasUpdateResult.MenuCount > 0 && SyncMenus) ||
                        (hasUpdateResult.RecipeCount > 0 && SyncRecipes) ||
                        (hasUpdateResult.ScheduleCount > 0 && SyncSchedules))
                    {
                        this.AppendToSyncLog("has updates");

                        result = true;

                        if (reportProgress)
                            this.Worker.ReportProgress(0, SynchronizationState.Updating);

                        // recipes
                        try
                        {
                            // Totals of request time and local apply time, in milliseconds,
                            // collected across the recipe pages.
                            double responseTotal = 0, serialTotal = 0, serialCount = 0;
                            if (SyncRecipes && hasUpdateResult.RecipeCount > 0)
                            {
                                var start = DateTime.Now;
                                DataType = SynchronizationDataType.Recipes;

                                var progress = 0;

                                // Pages until the server returns an empty page, the sync is
                                // cancelled or connectivity is lost. For 25 pending updates that
                                // means pages of 10, 10 and 5, and then an empty page ends the
                                // loop.
                                while (!Worker.CancellationPending && Utility.HasConnectivity())
                                {
                                    try
                                    {
                                        start = DateTime.Now;
                                        // Asks for at most ten recipes after the stored token; the
                                        // response carries the items and the token to use for the
                                        // next page.
                                        var serviceResult = this.Service.RetrieveRecipes(
                                            this.UserToken,
                                            UserSettings.Settings.RecipeSynchronizationToken, 10);
                                        if (serviceResult.Items == null || serviceResult.Items.Length == 0)
                                            break;

                                        responseTotal += (DateTime.Now - start).TotalMilliseconds;

                                        // Loads every local recipe in the page with a single query
                                        // instead of one lookup per item.
                                        var remoteIdsForSubset = serviceResult.Items.Select(r => r.ServerId.Value);

                                        start = DateTime.Now;
                                        var localRecipes = Db.GetRecipesByRemoteIds(remoteIdsForSubset.ToArray());

                                        Db.BeginModificationBatch();
                                        foreach (var recipeResult in serviceResult.Items)
                                        {
                                            if (Worker.CancellationPending)
                                                break;

                                            // A deletion removes the recipe and its child rows
                                            // under the data context lock, and then moves on to
                                            // the next item.
                                            if (recipeResult.Delete)
                                            {
                                                AppendToSyncLog("Deleting recipe: " + recipeResult.ServerId.Value);
                                                lock (RecipeDataContext.Instance)
                                                { 
                                                    this.DeleteRecipe(recipeResult.ServerId.Value);
                                                }
                                                continue;
                                            }

                                            this.AppendToSyncLog("Syncing recipe: " + recipeResult.ServerId.Value);

                                            // A recipe that is not found locally is inserted and
                                            // then added to localRecipes, so a later item in the
                                            // same page with the same server id updates it instead
                                            // of inserting it a second time.
                                            var recipe = localRecipes.SingleOrDefault(e => e.RemoteId == recipeResult.ServerId.Value);
                                            if (recipe == null)
                                            {
                                                this.UpdateRecipeFromResult(ref recipe, recipeResult, true);
                                                localRecipes.Add(recipe);
                                            }
                                            else
                                            {
                                                this.UpdateRecipeFromResult(ref recipe, recipeResult, false);
                                            }
                                            progress++;

                                            // invalidate the local cached thumbnail (bitmap in memory / memory cache),
                                            // the updated image will be downloaded when needed later on
                                            if (!string.IsNullOrEmpty(recipeResult.ImageUrl))
                                                ImageDownloader.RemoveCachedThumbnail(recipeResult.ImageUrl);

                                            if (reportProgress)
                                                this.Worker.ReportProgress(this.CalcPercentage(progress, hasUpdateResult.RecipeCount), SynchronizationState.Updating);

                                        }
                                        Db.CommitModificationBatch();

                                        serialTotal += (DateTime.Now - start).TotalMilliseconds;
                                        serialCount ++;

                                        // The token only moves forward when the page was not
                                        // interrupted by cancellation, so that page is fetched
                                        // again on the next sync.
                                        if(!Worker.CancellationPending) {
                                            UserSettings.Settings.RecipeSynchronizationToken = serviceResult.SynchronizationToken;
                                        }
                                    } catch(Exception ex) {
                                        // An exception ends paging for recipes without saving the
                                        // token, so the failed page is requested again on the next
                                        // sync.
                                        AppendToSyncLog("Error in update recipes", ex);
                                        break;
                                    }
                                }
                            } else {
                                AppendToSyncLog("No recipes to sync");
                            }
                        }
                        catch (Exception ex)
                        {
                            this.AppendToSyncLog("Error in recipe sync", ex);
                        }

                        // related recipes

                        try
                        {
                            // Related recipes have no count in HasUpdates, so they are paged until
                            // an empty page arrives, whenever this update block runs.
                            while (!Worker.CancellationPending && Utility.HasConnectivity())
                            {
                                var serviceResult = this.Service.RetrieveRelatedRecipes(
                                    this.UserToken,
                                    UserSettings.Settings.RelatedRecipeSynchronizationToken, 10);

                                if (serviceResult.Items == null || serviceResult.Items.Length == 0)
                                    break;

                                Db.BeginModificationBatch();
                                foreach (var relatedResult in serviceResult.Items)
                                {
                                   
                                    if (Worker.CancellationPending)
                                        break;

                                    var related = Db.GetRelatedRecipeByRemoteId(relatedResult.ServerId.Value);
                                    if (relatedResult.Delete)
                                    {
                                        if (related != null)
                                        {
                                            lock (RecipeDataContext.Instance)
                                            {
                                                Db.Delete(related);
                                            }
                                        }
                                        continue;
                                    }
                                    // Both inserts and updates go through one method; a null local
                                    // row means the link is new.
                                    UpdateRelatedRecipeFromResult(related, relatedResult, related == null);
                                }

                                Db.CommitModificationBatch();

                                if (!Worker.CancellationPending)
                                {
                                    UserSettings.Settings.RelatedRecipeSynchronizationToken = serviceResult.SynchronizationToken;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            AppendToSyncLog("Error in update related recipes", ex);
                        }


                        DataType = SynchronizationDataType.None;

                        // menus

                        try
                        {
                            // Menus are pulled after recipes, so that menu entries can be matched
                            // to recipes that arrived in this run.
                            if (SyncMenus && hasUpdateResult.MenuCount > 0)
                            {
                                DataType = SynchronizationDataType.Menus;

                                int progress = 0;

                                while (!Worker.CancellationPending && Utility.HasConnectivity())
                                {
                                    try
                                    {
                                        var serviceResult = this.Service.RetrieveMenus(
                                            this.UserToken,
                                            UserSettings.Settings.MenuSynchronizationToken, 10);

                                        if (serviceResult.Items == null || serviceResult.Items.Length == 0)
                                            break;

                                        Db.BeginModificationBatch();
                                        foreach (var menuResult in serviceResult.Items)
                                        {
                                            if (Worker.CancellationPending)
                                                break;

                                            if (menuResult.Delete)
                                            {
                                                lock (RecipeDataContext.Instance)
                                                { 
                                                    DeleteMenu(menuResult.ServerId.Value);
                                                }
                                                continue;
                                            }
                                            // The lookup and the insert or update happen under one
                                            // lock, so no other writer can change the same menu in
                                            // between.
                                            lock (RecipeDataContext.Instance)
                                            {
                                                var menu = Db.GetMenuByRemoteId(menuResult.ServerId.Value);
                                                if (menu == null)
                                                {
                                                    CreateMenuFromResult(menuResult);
                                                }
                                                else
                                                {
                                                    UpdateMenuFromResult(menu, menuResult);
                                                }
                                                progress++;
                                            }
                                        }
                                        Db.CommitModificationBatch();

                                        if (!Worker.CancellationPending)
                                        {
                                            UserSettings.Settings.MenuSynchronizationToken = serviceResult.SynchronizationToken;
                                        }

                                        if (reportProgress)
                                            this.Worker.ReportProgress(this.CalcPercentage(progress, hasUpdateResult.MenuCount), SynchronizationState.Updating);
                                    } catch(Exception ex) {
                                        this.AppendToSyncLog("Error in update menus", ex);
                                        break;
                                    }
                                }

                                DataType = SynchronizationDataType.None;
                            } else {
                                AppendToSyncLog("No menus to sync");
                            }
                        }
                        catch (Exception ex)
                        {
                            this.AppendToSyncLog("Error in menu sync", ex);
                        }

                        // cooking schedule

                        try
                        {
                            // Schedules are applied a whole page at a time under a single lock.
                            // Items within a page are not checked for cancellation, and the token
                            // is saved after each page that applies without an exception.
                            if (SyncSchedules && hasUpdateResult.ScheduleCount > 0)
                            {
                                DataType = SynchronizationDataType.CookingSchedule;
                                int progress = 0;

                                while (!Worker.CancellationPending && Utility.HasConnectivity())
                                {
                                    try
                                    {
                                        var serviceResult = this.Service.RetrieveSchedule(
                                            this.UserToken,
                                            UserSettings.Settings.ScheduleSynchronizationToken, 10);

                                        if (serviceResult.Items == null || serviceResult.Items.Length == 0)
                                            break;

                                        lock (RecipeDataContext.Instance)
                                        {
                                            foreach (var scheduleResult in serviceResult.Items)
                                            {
                                                if (scheduleResult.Delete)
                                                {
                                                    DeleteCookingSchedule(scheduleResult.ServerId.Value);
                                                }
                                                else
                                                {
                                                    var cookingSchedule = Db.GetCookingScheduleByRemoteId(scheduleResult.ServerId.Value);
                                                    if (cookingSchedule == null)
                                                    {
                                                        CreateCookingScheduleFromResult(scheduleResult);
                                                    }
                                                    else
                                                    {
                                                        UpdateCookingScheduleFromResult(cookingSchedule, scheduleResult);
                                                    }
                                                    // Counts only created or updated entries; deletions
                                                    // do not add to the progress.
                                                    progress++;
                                                }
                                            }
                                        }

                                        UserSettings.Settings.ScheduleSynchronizationToken = serviceResult.SynchronizationToken;

                                        if (reportProgress)
                                            this.Worker.ReportProgress(this.CalcPercentage(progress, hasUpdateResult.ScheduleCount), SynchronizationState.Updating);
                                    } catch(Exception ex) {
                                        this.AppendToSyncLog("Error in update schedule", ex);
                                        break;
                                    }
                                }

                                DataType = SynchronizationDataType.None;
                            } else {
                                this.AppendToSyncLog("No schedules to sync");
                            }
                        }
                        catch (Exception ex)
                        {
                            this.AppendToSyncLog("Error in schedule sync", ex);
                        }

                        // Runs the duplicate-tag cleanup after the pull, because pulled recipes
                        // and menus can create new tag rows.
                        if (SyncTags && !Worker.CancellationPending)
                        {
                            try {
                                if (RecipeDataContext.Instance.CleanupTags())
                                {
                                    AppendToSyncLog("Cleaned duplicate tags from local db");
                                }
                            } catch(Exception ex) {
                                this.AppendToSyncLog("Error in tag cleanup", ex);
                            }
                        }
                    }
                }

                // Shopping is checked on every pull, whatever HasUpdates returned for recipes,
                // menus and schedules.
                try
                {
                    if (SyncShopping && !Worker.CancellationPending && Utility.HasConnectivity())
                    {
                        try
                        {
                            var shoppingHasUpdates = ShoppingApi.HasUpdates(this.UserToken);

                            if (shoppingHasUpdates.HasUpdates)
                            {
                                this.DataType = SynchronizationDataType.ShoppingList;

                                if (reportProgress)
                                    this.Worker.ReportProgress(0, SynchronizationState.Updating);

                                result = true;

                                var ok = true;
                                // The parser package is downloaded into a temporary file next to
                                // the database, its token is saved, and the shopping database is
                                // then swapped in. A download failure is logged and the rest of
                                // the shopping pull goes on.
                                if (shoppingHasUpdates.ParserUpdated && !Worker.CancellationPending)
                                {
                                    try
                                    {
                                        var wc = new WebClient();
                                        wc.DownloadFile(shoppingHasUpdates.ParserPackageUrl, RecipeDataContext.DbUrl + "/shoppingtemp.db");
                                        UserSettings.Settings.ShoppingParserSynchronizationToken = shoppingHasUpdates.ParserPackageToken;
                                        RecipeDataContext.UpdateShoppingDbFile();
                                    }
                                    catch (Exception ex)
                                    {
                                        this.AppendToSyncLog("Exception downloading parser package", ex);
                                    }
                                }

                                // Aisles are fetched in pages of ten until an empty page arrives.
                                // Failed pages are counted in n; once n reaches 6, the check at
                                // the top of the loop sets ok to false, which also skips the list
                                // update below.
                                if (shoppingHasUpdates.AisleCount > 0 && ok)
                                {
                                    int n = 0;
                                    while (!Worker.CancellationPending && Utility.HasConnectivity())
                                    {
                                        if (n > 5)
                                        {
                                            ok = false;
                                            break;
                                        }
                                        try
                                        {
                                            // No token is passed with this request; the token the
                                            // server returns is stored in the settings after each
                                            // page.
                                            var aisleResult = ShoppingApi.GetShoppingAisles(this.UserToken, 10);
                                            if (aisleResult.Aisles.Count == 0)
                                                break;

                                            

                                            foreach (var r in aisleResult.Aisles)
                                            {
                                                lock (RecipeDataContext.Instance)
                                                {
                                                    var aisle = Db.Table<ShoppingListAisle>().Where(t => t.RemoteId == r.ServerId).SingleOrDefault();

                                                    if (r.Deleted)
                                                    {
                                                        if (aisle != null)
                                                            Db.Delete(aisle);
                                                    }
                                                    else
                                                    {
                                                        if (aisle == null)
                                                        {
                                                            // A new aisle is inserted empty so that it has a
                                                            // row, and is then filled in and updated like an
                                                            // existing one.
                                                            aisle = new ShoppingListAisle();
                                                            Db.Insert(aisle);
                                                        }

                                                        if (r.ServerId.HasValue)
                                                        {
                                                            aisle.RemoteId = r.ServerId.Value;
                                                        }

                                                        aisle.DisplayOrder = r.DisplayOrder;
                                                        aisle.LastModified = r.LastModified;
                                                        aisle.Title = r.Title;
                                                        Db.Update(aisle);

                                                        // Aisle items are keyed by the server id of the
                                                        // aisle, not its local id. Items for groups the
                                                        // server no longer lists are deleted, and the rest
                                                        // take their position in r.Groups as display order:
                                                        // for Groups [7, 3], group 7 gets order 0 and group
                                                        // 3 gets order 1.
                                                        var groupTags = Db.Table<ShoppingListAisleItem>().Where(a => a.AisleId == aisle.RemoteId).ToList();
                                                        foreach (var g in groupTags)
                                                        {
                                                            if (!r.Groups.Contains(g.GroupId))
                                                            {
                                                                Db.Delete(g);
                                                            }
                                                        }
                                                        for (int i = 0; i < r.Groups.Count; i++)
                                                        {
                                                            var id = r.Groups[i];
                                                            var it = groupTags.SingleOrDefault(s => s.GroupId == id);
                                                            if (it == null)
                                                            {
                                                                it = new ShoppingListAisleItem();
                                                                it.AisleId = aisle.RemoteId;
                                                                it.GroupId = id;
                                                                it.DisplayOrder = i;
                                                                Db.Insert(it);
                                                            }
                                                            else
                                                            {
                                                                it.DisplayOrder = i;
                                                                Db.Update(it);
                                                            }
                                                        }
                                                    }

                                                }
                                                AppendToSyncLog("updated aisle: {0}", r.ServerId);
                                            }
                                            UserSettings.Settings.ShoppingAisleSynchronizationToken = aisleResult.SynchronizationToken;
                                        }
                                        catch (Exception ex)
                                        {
                                            AppendToSyncLog("Exception in shopping aisle update", ex);
                                            n++;
                                        }
                                    }
                                }

                                // Runs only when the aisle pull did not give up, and only when the
                                // server reports that the list has changed.
                                if (shoppingHasUpdates.ListUpdated && !Worker.CancellationPending && ok)
                                {
                                    var list = RecipeDataContext.Instance.CurrentShoppingList();
                                    // When the server's current list has a different id, a new
                                    // local list is created with that server id and creation time,
                                    // and RecipeDataContext is notified that a new list exists.
                                    if (list.RemoteId != shoppingHasUpdates.ListServerId)
                                    {
                                        list = new ShoppingList { CreatedUTC = shoppingHasUpdates.ListCreatedUTC, RemoteId = shoppingHasUpdates.ListServerId.Value };
                                        lock (RecipeDataContext.Instance)
                                        {
                                            RecipeDataContext.Instance.Insert(list);
                                        }
                                        RecipeDataContext.Instance.NewShoppingListCreated();
                                    }

                                    // Failed pages are counted in j in the same way as n is for
                                    // aisles: after six failures the loop stops and ok becomes
                                    // false.
                                    int j = 0;
                                    while (!Worker.CancellationPending && Utility.HasConnectivity())
                                    {
                                        if (j > 5)
                                        {
                                            ok = false;
                                            break;
                                        }
                                        try
                                        {
                                            // Items are paged with the synchronization token
                                            // stored on the list row itself, not in the settings;
                                            // the new token is written to the list after each
                                            // page.
                                            var currentResult = ShoppingApi.GetShoppingItems(this.UserToken, list.SynchronizationToken, 10);
                                            if (currentResult.Items.Count == 0)
                                                break;

                                            ProcessShoppingList(list, currentResult.Items);

                                            list.SynchronizationToken = currentResult.SynchronizationToken;

                                            lock (RecipeDataContext.Instance)
                                                RecipeDataContext.Instance.Update(list);

                                            if (reportProgress)
                                                this.Worker.ReportProgress(this.CalcPercentage(currentResult.Items.Count, shoppingHasUpdates.ItemCount), SynchronizationState.Updating);
                                        }
                                        catch (Exception ex)
                                        {
                                            this.AppendToSyncLog("Exception updating shopping list items", ex);
                                            j++;
                                        }
                                    }
                                }

                                // Local list cleanup runs after every shopping pull that had
                                // updates, including pulls that were cancelled or gave up.
                                RecipeDataContext.Instance.CleanupShoppingList();

                                if (reportProgress)
                                    this.Worker.ReportProgress(100, SynchronizationState.Updating);
                                 
                                this.DataType = SynchronizationDataType.None;
                            }
                        }
                        catch (Exception ex)
                        {
                            this.AppendToSyncLog("Exception in shopping hasupdates format", ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.AppendToSyncLog("Error in shopping sync", ex);
                }

                if (result)
                {
                    Analytics.TrackEvent("sync_updatedevicefromserver");
                }
                 
                // Any pull that reached this point is Success unless cancellation is pending, even
                // when single sections failed and logged errors.
                if (Worker.CancellationPending)
                {
                    retVal = SynchronizationResult.Cancelled;
                }
                else
                {
                    retVal = SynchronizationResult.Success;
                }
            }
            catch (Exception ex)
            {
                this.AppendToSyncLog("Error in update local from remote", ex);
            }

            return retVal;
        }

        /// <summary>
        /// Cancels a running sync and blocks the calling thread, checking every millisecond, until
        /// the worker has cleared IsRunning. It then reloads the settings and rebuilds the clients
        /// the way the constructor does. For a private server, all clients are set to null so that
        /// the next worker run resolves the host again.
        /// </summary>
        public void ResetServerConfiguration()
        {
            if (this.IsRunning)
            {
                Worker.CancelAsync();
            }

            while (this.IsRunning)
            {
                Thread.Sleep(1);
            }

            UserSettings.Settings.Reload();

            if (String.IsNullOrEmpty(UserSettings.Settings.PrivateServerId))
            {
                this.AppendToSyncLog("Syncing with public server");
                this.Service = new SyncManager("https://www.recipesync.example/services/syncmanager5.asmx");
                this.Service.EnableDecompression = true;
                this.ShoppingService = new ShoppingListManager("https://www.recipesync.example/services/shoppinglistmanager.asmx");
                this.EmailService = new EmailManager("https://www.recipesync.example/services/emailmanager.asmx");
                this.ErrorReporter = new ErrorReporter("https://www.recipesync.example/services/errorreporter.asmx");
                SynchronizationManager.ServerDomain = "www.recipesync.example";
                this.IsUsingPrivateServer = false;
            }
            else
            {
                this.PrivateServer = new PrivateServerLookup("https://www.recipesync.example/services/privateserverlookup5.asmx");
                this.Service = null;
                this.ShoppingService = null;
                this.EmailService = null;
                this.ErrorReporter = null;
                SynchronizationManager.ServerDomain = String.Empty;
                this.IsUsingPrivateServer = true;
            }

            // Analytics is reset and PrivateServerResolved is raised for both choices, so
            // listeners can react to the new configuration.
            Analytics.Reset();

            if (this.PrivateServerResolved != null)
            {
                this.PrivateServerResolved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A pairing is valid when both email and password are stored, or when the Facebook handler
        /// reports a valid pairing.
        /// </summary>
        public bool HasValidPairing() {
            return 
                (
                    !String.IsNullOrEmpty(UserSettings.Settings.Email) && 
                    !String.IsNullOrEmpty(UserSettings.Settings.Password)
                )
                || (
                    this.FacebookHandler != null && this.FacebookHandler.HasValidFacebookPairing
                );
        }

        /// <summary>
        /// Runs a full sync with all six data types enabled.
        /// </summary>
        public void SynchronizeAsync()
        {
            this.SynchronizeAsync(true, true, true, true, true, true);
        }

        public void SynchronizeAsync(bool tags, bool recipes, bool menus, bool schedules, bool shopping, bool marketPurchases)
        {
            // A call made while a sync is running, or before the previous worker has raised its
            // completion, is ignored without any notice.
            if (!this.IsRunning && !this.Worker.IsBusy)
            {
                // The order of the flags must match the order in which HandleWorkerDoWork reads
                // them from the array.
                var args = new bool[] { tags, recipes, menus, schedules, shopping, marketPurchases };
                this.Worker.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Only acts while a sync is running. It requests cancellation and aborts any request in
        /// progress on each client that exists, so a blocking service call does not hold up the
        /// cooperative cancellation checks. Login, email and error requests made while no sync is
        /// running are not affected.
        /// </summary>
        public void CancelAsync()
        {
            if (this.IsRunning)
            {
                this.Worker.CancelAsync();
                if (this.Service != null)
                {
                    this.Service.Abort();
                }

                if (this.ShoppingService != null)
                {
                    this.ShoppingService.Abort();
                }

                if (this.PrivateServer != null)
                {
                    this.PrivateServer.Abort();
                }

                if (this.EmailService != null)
                {
                    this.EmailService.Abort();
                }

                if (this.ErrorReporter != null)
                {
                    this.ErrorReporter.Abort();
                }
            }
        }

        /// <summary>
        /// Waits for a running sync to stop in the same way as ResetServerConfiguration, logs out
        /// of Facebook if paired, resets the settings, wipes and then deletes the database, and
        /// removes all stored images.
        /// </summary>
        public void ResetAllData()
        {
            if (this.IsRunning)
            {
                Worker.CancelAsync();
            }

            while (this.IsRunning)
            {
                Thread.Sleep(1);
            }

            if (this.IsFacebookLogin)
            {
                this.FacebookHandler.FacebookLogout();
            }

            UserSettings.Settings.Reset();
            RecipeDataContext.Instance.WipeDatabase();
            RecipeDataContext.DeleteDbFile();
            ImageDownloader.RemoveAll();
        }

        /// <summary>
        /// Created by the first AppendToSyncLog call of a session and set back to null by the log
        /// upload thread, which starts a new session.
        /// </summary>
        private StringBuilder SyncLogBuilder
        {
            get; set;
        }

        /// <summary>
        /// Set by the exception overload of AppendToSyncLog. It is cleared when a new log session
        /// starts or when the log has been taken for upload, not at the start of each sync.
        /// </summary>
        private bool HasErrorDuringSync
        {
            get; set;
        }

        /// <summary>
        /// A new GUID in "D" format, 32 hex digits in hyphenated groups, is assigned each time a
        /// new log session begins.
        /// </summary>
        private string SyncSessionId
        {
            get; set;
        }

        /// <summary>
        /// Every overload ends up here. The builder is created under the log lock on first use.
        /// Each message is also written to the console, outside the lock.
        /// </summary>
        public void AppendToSyncLog(string msg)
        {
            lock (_SyncLogLock)
            {
                if (SyncLogBuilder == null)
                {
                    HasErrorDuringSync = false;
                    SyncSessionId = Guid.NewGuid().ToString("D");
                    SyncLogBuilder = new StringBuilder();
                }

                SyncLogBuilder.AppendLine(msg);
            }
            Console.WriteLine(msg);
        }

        /// <summary>
        /// The message is used as a format string: "{0} bytes to upload for image" with 512 becomes
        /// "512 bytes to upload for image".
        /// </summary>
        public void AppendToSyncLog(string msg, params object[] args)
        {
            this.AppendToSyncLog(String.Format(msg, args));
        }

        /// <summary>
        /// Builds the entry as message, newline, exception message, newline, stack trace, reusing
        /// {1} for both line breaks. Because the caller's text is passed as an argument rather than
        /// as the format, braces in it are not interpreted. It marks the session for upload, and
        /// adds the inner exception and any remote service details.
        /// </summary>
        public void AppendToSyncLog(string msg, Exception ex)
        {
            this.AppendToSyncLog("{0}{1}{2}{1}{3}", msg, Environment.NewLine, ex.Message, ex.StackTrace);
            HasErrorDuringSync = true;
            if (ex.InnerException != null)
            {
                this.AppendToSyncLog("---INNER EXCEPTION---");
                this.AppendToSyncLog("{0}{1}{2}", ex.InnerException.Message, Environment.NewLine, ex.InnerException.StackTrace);
            }

            var remote = ex as RemoteApiException;
            if (remote != null)
            {
                this.AppendToSyncLog("---REMOTE EXCEPTION---");
                this.AppendToSyncLog("{0}{1}{2}", remote.Details.Message, Environment.NewLine, remote.Details.Stacktrace);
            }
        }

        /// <summary>
        /// Ignored while a login is already in progress; the email and password are passed in that
        /// order.
        /// </summary>
        public void LoginAsync(string email, string password)
        {
            if (!this.LoginWorker.IsBusy)
            {
                var args = new string[] { email, password };
                this.LoginWorker.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Ignored while a registration is in progress; the array order must match the indexes
        /// HandleRegisterWorkerDoWork reads.
        /// </summary>
        public void RegisterAsync(string firstName, string lastName, string email, string password)
        {
            if (!this.RegisterWorker.IsBusy)
            {
                var args = new string[] { firstName, lastName, email, password };
                this.RegisterWorker.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// A one-element argument tells the email worker to build a self-sent email.
        /// </summary>
        public void GenerateEmailAsync(int recipeId)
        {
            if (!this.EmailWorker.IsBusy)
            {
                var args = new object[] { recipeId };
                this.EmailWorker.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Shares the email worker, so a share-link request made while an email is being generated
        /// is ignored, and the other way round.
        /// </summary>
        public void GenerateShareLinkAsync(int recipeId, bool shortened)
        {
            if (!this.EmailWorker.IsBusy)
            {
                var args = new object[] { recipeId, shortened };
                this.EmailWorker.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Ignored while an earlier report is still running.
        /// </summary>
        public void ReportErrorAsync(string message, string console)
        {
            var args = new object[] { message, console };
            if (!this.ErrorWorker.IsBusy)
            {
                this.ErrorWorker.RunWorkerAsync(args);
            }
        }

        /// <summary>
        /// Only writes the link when both server ids are present and both recipes already exist
        /// locally; otherwise the item is skipped. The server ids are turned into local recipe ids,
        /// and isNew decides between insert and update.
        /// </summary>
        private void UpdateRelatedRecipeFromResult(RelatedRecipe r, RelatedRecipeSync result, bool isNew) {
            if(result.LinkedRecipeServerId.HasValue) {
                if(result.RecipeServerId.HasValue) {
                    var recipe = Db.GetRecipeByRemoteId(result.RecipeServerId.Value);
                    var linkedRecipe = Db.GetRecipeByRemoteId(result.LinkedRecipeServerId.Value);

                    if(recipe != null && linkedRecipe != null) {
                        if(r == null) {
                            r = new RelatedRecipe();
                        }

                        r.LinkedRecipeId = linkedRecipe.Id;
                        r.RecipeId = recipe.Id;
                        r.RemoteId = result.ServerId.Value;

                        if(isNew) {
                            Db.Insert(r);
                        } else {
                            Db.Update(r);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the recipe by ref so that a new Recipe created here reaches the caller, which adds
        /// it to its lookup list. The recipe row is written first so that r.Id exists for the child
        /// rows. Ingredients and directions follow, each in its own transaction, and tags in a
        /// third. For an existing recipe, groups and items that the server no longer lists are
        /// removed through the Cleanup calls.
        /// </summary>
        private void UpdateRecipeFromResult(ref Recipe r, RecipeSync result, bool isNew)
        {
            if (r == null)
            {
                r = new Recipe();
            }

            r.ActiveTime = result.ActiveTime;
            r.Description = result.Description;
            r.RemoteId = result.ServerId.Value;
            r.Title = result.Title;
            r.NormalizedTitle = result.NormalizedTitle;
			// True when the first character is not an ASCII letter: "3 bean salad" gives true,
			// "apple pie" gives false, and an empty title gives false because there is no first
			// character to match.
			r.FirstCharNonAlphabetical = Regex.IsMatch (result.NormalizedTitle, @"\A[^a-zA-Z]");
            r.TotalTime = result.TotalTime;
            r.Yield = result.Yield;
            r.Note = result.Note;
            r.Favorite = result.Favorite;
            // A manual source takes precedence and sets IsManualSource; without one, the plain
            // source is used, or an empty string when that is missing too.
            if (!String.IsNullOrEmpty(result.ManualSource))
            {
                r.IsManualSource = true;
                r.Source = result.ManualSource;
            }
            else
            {
                r.IsManualSource = false;
                if (!String.IsNullOrEmpty(result.Source))
                {
                    r.Source = result.Source;
                }
                else
                {
                    r.Source = String.Empty;
                }
            }
            r.OriginalUrl = result.Url;
            r.ImageUrl = result.ImageUrl;
            r.Created = result.ServerCreated.Value;
            r.LastModified = result.ServerLastModified.Value;

            lock (RecipeDataContext.Instance)
            {
                if (isNew)
                {
                    this.Db.Insert(r);
                }
                else
                {
                    this.Db.Update(r);
                }
            }

            // A new recipe has no local groups to match; for an existing one, the existing
            // ingredients of its groups are loaded once so that they can be matched by server id.
            var localIngredients = isNew ? new List<IngredientGroup>() : r.IngredientGroups;
            var fetchedIngredients = Db.GetExistingIngredients(localIngredients);

            var hadIngredientGroups = new List<int>();

            lock (RecipeDataContext.Instance)
            {
                this.Db.BeginTransaction();
                foreach (var group in result.Ingredients)
                {
                    var create = false;
                    IngredientGroup ig = null;

                    if (isNew)
                    {
                        ig = new IngredientGroup();
                        create = true;
                    }
                    else
                    {
                        // Groups are matched by server id among this recipe's own groups; an
                        // unmatched group is created.
                        ig = localIngredients.Where(e => e.RemoteId == group.ServerId.Value).SingleOrDefault();

                        if (ig == null)
                        {
                            ig = new IngredientGroup();
                            create = true;
                        }
                    }

                    ig.RecipeId = r.Id;
                    ig.RemoteId = group.ServerId.Value;
                    ig.Title = group.Title;
                    if (group.DisplayOrder.HasValue)
                    {
                        ig.DisplayOrder = group.DisplayOrder.Value;
                    }
                    else
                    {
                        // -1 is stored when the server sends no display order.
                        ig.DisplayOrder = -1;
                    }

                    if (create)
                    {
                        this.Db.Insert(ig);
                    }
                    else
                    {
                        this.Db.Update(ig);
                    }

                    var hadIngs = new List<int>();
                    foreach (var ing in group.Ingredients)
                    {
                        bool createNew = false;
                        Ingredient i = null;

                        if (isNew)
                        {
                            i = new Ingredient();
                            createNew = true;
                        }
                        else
                        {
                            // Ingredients are matched across all groups of the recipe, so an
                            // ingredient the server moved to another group keeps its row and gets
                            // its GroupId reassigned.
                            i = fetchedIngredients.Where(e => e.RemoteId == ing.ServerId.Value).SingleOrDefault();

                            if (i == null)
                            {
                                i = new Ingredient();
                                createNew = true;
                            }
                        }

                        i.GroupId = ig.Id;
                        i.RemoteId = ing.ServerId.Value;
                        i.Quantity = ing.Quantity;
                        i.Text = ing.Text;
                        if (ing.DisplayOrder.HasValue)
                        {
                            i.DisplayOrder = ing.DisplayOrder.Value;
                        }
                        else
                        {
                            i.DisplayOrder = -1;
                        }

                        // Missing parser and linked-recipe ids are stored as -1, the value the
                        // push side treats as "not set".
                        if (ing.ParserVariationId != null)
                        {
                            i.ParserIngredientVariationId = ing.ParserVariationId.Value;
                        }
                        else
                        {
                            i.ParserIngredientVariationId = -1;
                        }
                        if (ing.ParserMeasurementId != null)
                        {
                            i.ParserMeasurementId = ing.ParserMeasurementId.Value;
                        }
                        else
                        {
                            i.ParserMeasurementId = -1;
                        }
                        if(ing.LinkedRecipeId != null) {
                            i.LinkedRecipeRemoteId = ing.LinkedRecipeId.Value;
                        } else {
                            i.LinkedRecipeRemoteId = -1;
                        }

                        if (createNew)
                        {
                            this.Db.Insert(i);
                        }
                        else
                        {
                            this.Db.Update(i);
                        }
                        // Collects the server ids seen in this group; CleanupIngredients then
                        // removes the group's ingredients that are not in the list.
                        hadIngs.Add(ing.ServerId.Value);
                    }
                    if (!isNew)
                    {
                        this.Db.CleanupIngredients(ig, hadIngs);
                    }

                    hadIngredientGroups.Add(group.ServerId.Value);
                }

                if (!isNew)
                {
                    this.Db.CleanupIngredientGroups(r, hadIngredientGroups);
                }

                this.AppendToSyncLog("done");
                this.Db.Commit();
            }

            var hadDirectionGroups = new List<int>();
            lock (RecipeDataContext.Instance)
            {
                this.Db.BeginTransaction();
                foreach (var group in result.Directions)
                {
                    var create = false;
                    DirectionGroup dg = null;

                    if (isNew)
                    {
                        dg = new DirectionGroup();
                        create = true;
                    }
                    else
                    {
                        // Direction groups and directions are matched by server id across their
                        // whole tables, not just within this recipe, and a match is then
                        // reassigned to this recipe or group.
                        dg = this.Db.Table<DirectionGroup>().Where(d => d.RemoteId == group.ServerId.Value).SingleOrDefault();

                        if (dg == null)
                        {
                            dg = new DirectionGroup();
                            create = true;
                        }
                    }

                    dg.RecipeId = r.Id;
                    dg.RemoteId = group.ServerId.Value;
                    dg.Title = group.Title;
                    if (group.DisplayOrder.HasValue)
                    {
                        dg.DisplayOrder = group.DisplayOrder.Value;
                    }
                    else
                    {
                        dg.DisplayOrder = -1;
                    }

                    if (create)
                    {
                        this.Db.Insert(dg);
                    }
                    else
                    {
                        this.Db.Update(dg);
                    }

                    var hadDirs = new List<int>();
                    foreach (var dir in group.Directions)
                    {
                        var create2 = false;
                        Direction d = null;

                        if (isNew)
                        {
                            d = new Direction();
                            create2 = true;
                        }
                        else
                        {
                            d = this.Db.Table<Direction>().Where(dir2 => dir2.RemoteId == dir.ServerId.Value).SingleOrDefault();

                            if (d == null)
                            {
                                d = new Direction();
                                create2 = true;
                            }
                        }

                        d.GroupId = dg.Id;
                        d.RemoteId = dir.ServerId.Value;
                        d.Text = dir.Text;
                        d.DisplayOrder = dir.DisplayOrder;

                        if (create2)
                        {
                            this.Db.Insert(d);
                        }
                        else
                        {
                            this.Db.Update(d);
                        }

                        hadDirs.Add(dir.ServerId.Value);
                    }
                    if (!isNew)
                    {
                        this.Db.CleanupDirections(dg, hadDirs);
                    }

                    hadDirectionGroups.Add(group.ServerId.Value);
                }

                if (!isNew)
                {
                    this.Db.CleanupDirectionGroups(r, hadDirectionGroups);
                }

                this.AppendToSyncLog("done");
                this.Db.Commit();
            }

            lock (RecipeDataContext.Instance)
            {
                // Resolves the server tags to local Tag rows, creating any that are missing, and
                // then adds the links this recipe lacks. For an existing recipe, links to tags
                // that are no longer in the server's set are deleted.
                var localTags = this.TagsFromResult(result.Tags);
                var localItemTags = this.Db.GetItemTagsForRecipe(r.Id, localTags);

                this.Db.BeginTransaction();

                foreach (var tag in localTags)
                {
                    var itemTag = localItemTags.SingleOrDefault(i => i.TagId == tag.Id);

                    if (itemTag == null)
                    {
                        itemTag = new ItemTag { RecipeId = r.Id, TagId = tag.Id };
                        this.Db.Insert(itemTag);
                    }
                }
                if (!isNew)
                {
                    var recId = r.Id;
                    foreach (var it in this.Db.Table<ItemTag>().Where(rit => rit.RecipeId == recId))
                    {
                        if (localTags.Count(t => t.Id == it.TagId) == 0)
                        {
                            this.Db.Delete(it);
                        }
                    }
                }

                this.Db.Commit();
            }

            this.AppendToSyncLog("done");
        }

        /// <summary>
        /// Does nothing when no local recipe has the remote id. Child rows, tag links and schedule
        /// entries are deleted in one transaction, and the recipe row itself is deleted after the
        /// commit.
        /// </summary>
        private void DeleteRecipe(int remoteId)
        {
            var r = this.Db.GetRecipeByRemoteId(remoteId);
            if (r != null)
            {
                this.Db.BeginTransaction();
                foreach (var ig in r.IngredientGroups)
                {
                    foreach (var ing in ig.Ingredients)
                    {
                        this.Db.Delete(ing);
                    }
                    this.Db.Delete(ig);
                }

                foreach (var dg in r.DirectionGroups)
                {
                    foreach (var dir in dg.Directions)
                    {
                        this.Db.Delete(dir);
                    }
                    this.Db.Delete(dg);
                }

                foreach (var rit in r.Tags)
                {
                    this.Db.Delete(rit);
                }

                foreach (var cs in r.Schedules)
                {
                    this.Db.Delete(cs);
                }

                this.Db.Commit();
                this.Db.Delete(r);
            }
        }

        /// <summary>
        /// Inserts an empty menu to get a local id, and then fills it in through the same path used
        /// for updates.
        /// </summary>
        private void CreateMenuFromResult(MenuSync result)
        {
            var m = new Menu();
            this.Db.Insert(m);

            this.UpdateMenuFromResult(m, result);
        }

        /// <summary>
        /// Copies the fields, then rebuilds the menu's recipe links by position. A recipe not
        /// present locally is skipped, but its position still counts: for Recipes [11, 12, 13] with
        /// 12 missing, 11 gets order 0 and 13 gets order 2. Links to recipes the server no longer
        /// lists are deleted, and tag links are brought in line. The lock is reentrant, so callers
        /// that already hold it can call this method.
        /// </summary>
        private void UpdateMenuFromResult(Menu m, MenuSync result)
        {
            m.Title = result.Title;
            m.NormalizedTitle = result.NormalizedTitle;
			m.FirstCharNonAlphabetical = Regex.IsMatch (result.NormalizedTitle, @"\A[^a-zA-Z]");
            m.Created = result.ServerCreated.Value;
            m.RemoteId = result.ServerId.Value;
            m.LastModified = result.ServerLastModified.Value;
            m.Note = result.Note;
            this.Db.Update(m);

            for (var i = 0; i < result.Recipes.Length; i++)
            {
                var r = this.Db.GetRecipeByRemoteId(result.Recipes[i]);
                if (r == null)
                    continue;
                var mr = this.Db.GetMenuRecipeByRecipeId(m.Id, r.Id);

                if (mr == null)
                {
                    mr = new MenuRecipe();
                    mr.MenuId = m.Id;
                    mr.RecipeId = r.Id;
                    mr.Multiplier = result.Multipliers[i];
                    mr.DisplayOrder = i;

                    this.Db.Insert(mr);
                }
                else
                {
                    mr.DisplayOrder = i;
                    mr.Multiplier = result.Multipliers[i];
                    this.Db.Update(mr);
                }
            }

            foreach (var mr in m.MenuRecipes)
            {
                // Compares by recipe server id, the form in which the server lists a menu's
                // recipes.
                if (!result.Recipes.Contains(mr.Recipe.RemoteId))
                {
                    this.Db.Delete(mr);
                }
            }

            lock (RecipeDataContext.Instance)
            {
                var localTags = this.TagsFromResult(result.Tags);
                var localItemTags = this.Db.GetItemTagsForMenu(m.Id, localTags);

                this.Db.BeginTransaction();

                foreach (var tag in localTags)
                {
                    var itemTag = localItemTags.SingleOrDefault(i => i.TagId == tag.Id);

                    if (itemTag == null)
                    {
                        itemTag = new ItemTag { MenuId = m.Id, TagId = tag.Id };
                        this.Db.Insert(itemTag);
                    }
                }

                // Drops the links among those loaded for this menu whose tag is not in the
                // server's set.
                foreach (var it in localItemTags)
                {
                    if (localTags.Count(t => t.Id == it.TagId) == 0)
                    {
                        this.Db.Delete(it);
                    }
                }

                this.Db.Commit();
            }
        }

        /// <summary>
        /// Removes the menu's recipe links, schedule entries and tag links, plus any tag that no
        /// link uses afterwards, and finally the menu itself. Unlike DeleteRecipe, no transaction
        /// is opened here.
        /// </summary>
        private void DeleteMenu(int remoteId)
        {
            var m = this.Db.GetMenuByRemoteId(remoteId);
            if (m != null)
            {
                foreach (var mr in m.MenuRecipes)
                {
                    this.Db.Delete(mr);
                }

                foreach (var cs in m.Schedules)
                {
                    this.Db.Delete(cs);
                }
                
                foreach (var rit in m.Tags)
                {
                    var tag = rit.Tag;
                    this.Db.Delete(rit);

                    if (this.Db.Table<ItemTag>().Where(t => t.TagId == tag.Id).Count() == 0)
                    {
                        this.Db.Delete(tag);
                    }
                }

                this.Db.Delete(m);
            }
        }

        /// <summary>
        /// Inserts an empty entry to get a local id, and then fills it in through the update path.
        /// </summary>
        private void CreateCookingScheduleFromResult(CookingScheduleSync result)
        {
            var cs = new CookingSchedule();
            this.Db.Insert(cs);

            this.UpdateCookingScheduleFromResult(cs, result);
        }

        /// <summary>
        /// A missing menu or recipe id is stored as -1. When the server sends an id that does not
        /// exist locally, the old local value is left unchanged. Display order and text are only
        /// overwritten when the server sends them.
        /// </summary>
        private void UpdateCookingScheduleFromResult(CookingSchedule cs, CookingScheduleSync result)
        {
            cs.RemoteId = result.ServerId.Value;
            cs.Date = result.Date;
            cs.Created = result.ServerCreated.Value;
            cs.LastModified = result.ServerLastModified.Value;
            cs.Meal = result.Meal;
            cs.Multiplier = result.Multiplier;
            
            if (result.DisplayOrder.HasValue)
            {
                cs.DisplayOrder = result.DisplayOrder.Value;
            }

            if (result.MenuId.HasValue)
            {
                var menu = this.Db.GetMenuByRemoteId(result.MenuId.Value);

                if (menu != null)
                {
                    cs.MenuId = menu.Id;
                }
            }
            else
            {
                cs.MenuId = -1;
            }

            if (result.RecipeId.HasValue)
            {
                var r = this.Db.GetRecipeByRemoteId(result.RecipeId.Value);

                if (r != null)
                {
                    cs.RecipeId = r.Id;
                }
            }
            else
            {
                cs.RecipeId = -1;
            }

            if (!String.IsNullOrEmpty(result.Text))
            {
                cs.Text = result.Text;
            }

            this.Db.Update(cs);
        }

        /// <summary>
        /// Does nothing when no local entry has the remote id.
        /// </summary>
        private void DeleteCookingSchedule(int remoteId)
        {
            var cs = this.Db.GetCookingScheduleByRemoteId(remoteId);

            if (cs != null)
            {
                this.Db.Delete(cs);
            }
        }

        /// <summary>
        /// Loads the local tags for all server ids at once, inserts the missing ones and updates
        /// changed text, all in one transaction, and returns the full list. With server tags 4
        /// "Soup" and 9 "Quick", and a local tag 4 "soup", tag 4's text becomes "Soup" and tag 9 is
        /// inserted.
        /// </summary>
        private List<Tag> TagsFromResult(TagSync[] tags)
        {
            var remoteIds = tags.Select(t => t.ServerId.Value).ToList();
            var localTags = this.Db.GetTagsByRemoteId(remoteIds);

            this.Db.BeginTransaction();

            foreach (var ts in tags)
            {
                var t = localTags.SingleOrDefault(tag => tag.RemoteId == ts.ServerId.Value);

                if (t == null)
                {
                    t = new Tag();
                    t.RemoteId = ts.ServerId.Value;
                    t.Text = ts.Text;
                    this.Db.Insert(t);
                    localTags.Add(t);
                }
                else
                {
                    if (t.Text != ts.Text)
                    {
                        t.Text = ts.Text;
                        this.Db.Update(t);
                    }
                }
            }
            this.Db.Commit();

            return localTags;
        }

        /// <summary>
        /// Loads the local aisles, ingredients, recipes and schedules for every server id in the
        /// page in one pass, and then applies each item inside one transaction. Server ids are
        /// turned into local ids, with -1 when none is given. Items are matched by remote id and
        /// created when missing, and deletions remove the local item if it exists.
        /// </summary>
        private void ProcessShoppingList(ShoppingList list, List<ShoppingListItemSync> results)
        {
            this.Db.BeginModificationBatch();

            List<int> localAisleRemoteIds;
            List<ShoppingListAisle> localAisles;
            List<int> localIngredientRemoteIds;
            List<Ingredient> localIngredients;
            int[] recipeRemoteIds;
            List<Recipe> localRecipes;
            List<int> localScheduleRemoteIds;
            List<CookingSchedule> localSchedules;

            lock (RecipeDataContext.Instance)
            {
                localAisleRemoteIds = results.Where(a => a.AisleServerId.HasValue).Select(a => a.AisleServerId.Value).ToList();
                localAisles = this.Db.GetShoppingListAislesForRemoteIds(localAisleRemoteIds);

                localIngredientRemoteIds = results.Where(i => i.IngredientServerId.HasValue).Select(i => i.IngredientServerId.Value).ToList();
                localIngredients = this.Db.GetIngredientsForRemoteIds(localIngredientRemoteIds);

                recipeRemoteIds = results.Where(r => r.RecipeServerId.HasValue).Select(r => r.RecipeServerId.Value).ToArray();
                localRecipes = this.Db.GetRecipesByRemoteIds(recipeRemoteIds);

                localScheduleRemoteIds = results.Where(c => c.ScheduleServerId.HasValue).Select(c => c.ScheduleServerId.Value).ToList();
                localSchedules = this.Db.GetCookingSchedulesForRemoteIds(localScheduleRemoteIds);
            }

            lock (RecipeDataContext.Instance)
            {
                Db.BeginTransaction();
                foreach (var itemresult in results)
                {
                    ShoppingListItem item = null;

                    if (itemresult.Delete)
                    {
                        item = RecipeDataContext.Instance.GetShoppingListItemByRemoteId(itemresult.ServerId.Value);
                        if (item != null)
                        {
                            Db.Delete(item);
                        }
                    }
                    else
                    {
                        if (itemresult.ServerId.HasValue)
                            item = RecipeDataContext.Instance.GetShoppingListItemByRemoteId(itemresult.ServerId.Value);

                        if (item == null)
                        {
                            item = new ShoppingListItem();
                            item.RemoteId = itemresult.ServerId.Value;
                            lock (RecipeDataContext.Instance)
                            {
                                RecipeDataContext.Instance.Insert(item);
                            }
                        }

                        // Aisle, ingredient and schedule references are taken from the lists
                        // loaded above. A recipe that is not found falls back to -1 instead.
                        item.AisleClientId = itemresult.AisleServerId.HasValue ? localAisles.SingleOrDefault(a => a.RemoteId == itemresult.AisleServerId.Value).Id : -1;
                        item.GroupId = itemresult.GroupId.HasValue ? itemresult.GroupId.Value : -1;
                        item.Complete = itemresult.Complete;
                        if (itemresult.Complete2.HasValue)
                        {
                            item.Complete2 = itemresult.Complete2.Value;
                        }
                        item.DisplayOrder = itemresult.DisplayOrder;
                        item.MergedDisplayOrder = itemresult.MergedDisplayOrder;
                        item.IngredientClientId = itemresult.IngredientServerId.HasValue ? localIngredients.SingleOrDefault(ing => ing.RemoteId == itemresult.IngredientServerId.Value).Id : -1;
                        item.Multiplier = itemresult.Multiplier;
                        item.Multiplier2 = itemresult.Multiplier2;
                        item.Quantity = itemresult.Quantity;
                        item.Quantity2 = itemresult.Quantity2;
                        // Every item in the page is attached to the list passed in, which is the
                        // current local list.
                        item.ShoppingListClientId = list.Id;

                        if (itemresult.RecipeServerId.HasValue)
                        {
                            var recipe = localRecipes.SingleOrDefault(rec => rec.RemoteId == itemresult.RecipeServerId.Value);
                            if (recipe != null)
                            {
                                item.RecipeClientId = recipe.Id;
                            }
                            else
                            {
                                item.RecipeClientId = -1;
                            }
                        }
                        else
                        {
                            item.RecipeClientId = -1;
                        }

                        item.ScheduleClientId = itemresult.ScheduleServerId.HasValue ? localSchedules.SingleOrDefault(cs => cs.RemoteId == itemresult.ScheduleServerId.Value).Id : -1;

                        item.Text = itemresult.Text;

                        // LastModified takes the local time of the pull, while the server
                        // timestamps are copied only when they are present.
                        item.LastModified = DateTime.Now;
                        if (itemresult.ServerLastModified.HasValue)
                        {
                            item.ServerLastModified = itemresult.ServerLastModified.Value;
                        }
                        if (itemresult.ServerCreated.HasValue)
                        {
                            item.ServerCreated = itemresult.ServerCreated.Value;
                        }
                        item.ManualParserMeasurementId = itemresult.ManualParserMeasurementId.HasValue ? itemresult.ManualParserMeasurementId.Value : -1;
                        item.ManualParserIngredientVariationId = itemresult.ManualParserIngredientVariationId.HasValue ? itemresult.ManualParserIngredientVariationId.Value : -1;

                        AppendToSyncLog("updated shopping: " + item.RemoteId);
                         
                        RecipeDataContext.Instance.Update(item);
                    }
                }

                Db.Commit();
            }

            this.Db.CommitModificationBatch();
        }

        /// <summary>
        /// Assigned from outside the class. Null means that no Facebook login is available, and
        /// every login path then uses the stored email and password.
        /// </summary>
        public IFacebookLoginHandler FacebookHandler
        {
            get; set;
        }

        /// <summary>
        /// Evaluated on every access, so a change in the Facebook pairing takes effect on the next
        /// worker run.
        /// </summary>
        public bool IsFacebookLogin
        {
            get
            {
                return this.FacebookHandler != null && this.FacebookHandler.HasValidFacebookPairing;
            }
        }

    }
}
