/*
 * The common part of every operation's completion arguments in the SOAP proxies. The proxy's
 * On...Completed method builds the operation's own subclass from the base class's
 * InvokeCompletedEventArgs; the subclass only fixes the type of Result.
 */
namespace Tornelio.Shared.Services {
    using System;
    using System.ComponentModel;
    using System.Diagnostics;

    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    public abstract class ServiceCompletedEventArgs<T> : AsyncCompletedEventArgs {

        private object[] results;

        internal ServiceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        /// <summary>
        /// The response value of the call. Reading it after a failed or cancelled call throws
        /// that call's error instead.
        /// </summary>
        public T Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((T)(this.results[0]));
            }
        }
    }
}
