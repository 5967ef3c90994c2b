#pragma warning disable 1591

namespace Velrevio.TFS.Jira {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    public partial class JiraSoapServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        public void hasPermissionToEditCommentAsync(string in0, RemoteComment in1) {
            // Forwards with a null userState, so the completion event carries no token; callers
            // that must match completions to requests should use the three-argument overload, e.g.
            // hasPermissionToEditCommentAsync("a", c) becomes hasPermissionToEditCommentAsync("a",
            // c, null).
            this.hasPermissionToEditCommentAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void hasPermissionToEditCommentAsync(string in0, RemoteComment in1, object userState) {
            // The completion delegate is built on the first async call and kept in the field, so
            // every later call reuses the same SendOrPostCallback instead of allocating a new one.
            if ((this.hasPermissionToEditCommentOperationCompleted == null)) {
                this.hasPermissionToEditCommentOperationCompleted = new System.Threading.SendOrPostCallback(this.OnhasPermissionToEditCommentOperationCompleted);
            }
            // InvokeAsync returns at once; when the reply or a failure arrives, the base class
            // calls the cached callback with an InvokeCompletedEventArgs, posted through the
            // synchronization context current at this call, so a UI caller receives it on its own
            // thread. userState travels unchanged into that event.
            this.InvokeAsync("hasPermissionToEditComment", new object[] {
                        in0,
                        in1}, this.hasPermissionToEditCommentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once per completed hasPermissionToEditComment async call and turns the base class's
        /// generic payload into this operation's own event args.
        /// </summary>
        private void OnhasPermissionToEditCommentOperationCompleted(object arg) {
            // With no subscriber the outcome, including any error, is dropped without ever being
            // observed.
            if ((this.hasPermissionToEditCommentCompleted != null)) {
                // The cast holds because InvokeAsync hands its completion callback an
                // InvokeCompletedEventArgs.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results is the raw reply array, Error is the exception from sending or parsing
                // (null on success), and Cancelled is true when the call was cancelled through
                // CancelAsync with this userState.
                this.hasPermissionToEditCommentCompleted(this, new hasPermissionToEditCommentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("editCommentReturn")]
        public RemoteComment editComment(string in0, RemoteComment in1) {
            // Invoke blocks until the reply arrives and throws on a transport error or SOAP fault,
            // so on failure no result array exists; in0 and in1 are sent in the positions of the
            // method's parameters.
            object[] results = this.Invoke("editComment", new object[] {
                        in0,
                        in1});
            // The return value sits at index 0, read from the editCommentReturn element named by
            // the return attribute; a nil element becomes null after the cast.
            return ((RemoteComment)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegineditComment(string in0, RemoteComment in1, System.AsyncCallback callback, object asyncState) {
            // Starts the same request without blocking; the IAsyncResult returned must be passed
            // to EndeditComment to obtain the comment or see any failure, and callback, if given,
            // runs once the call is done.
            return this.BeginInvoke("editComment", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteComment EndeditComment(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the call is still running and rethrows any error raised during
            // it, so a failed Begin call surfaces here rather than inside the callback.
            object[] results = this.EndInvoke(asyncResult);
            // Unpacked exactly like the blocking path: index 0 holds the returned comment.
            return ((RemoteComment)(results[0]));
        }
        
        /// <remarks/>
        public void editCommentAsync(string in0, RemoteComment in1) {
            // Same as the three-argument overload with a null userState.
            this.editCommentAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void editCommentAsync(string in0, RemoteComment in1, object userState) {
            // Lazily creates the cached completion delegate on the first editCommentAsync call.
            if ((this.editCommentOperationCompleted == null)) {
                this.editCommentOperationCompleted = new System.Threading.SendOrPostCallback(this.OneditCommentOperationCompleted);
            }
            // The arguments keep the positions of the blocking editComment, whose attributes
            // decide how the request and reply are encoded for all variants.
            this.InvokeAsync("editComment", new object[] {
                        in0,
                        in1}, this.editCommentOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for editCommentAsync; it wraps the raw result so subscribers can read
        /// the returned comment through editCommentCompletedEventArgs.
        /// </summary>
        private void OneditCommentOperationCompleted(object arg) {
            // No subscriber means the edited comment and any error are silently discarded.
            if ((this.editCommentCompleted != null)) {
                // InvokeCompletedEventArgs holds the reply array plus the error, cancel flag and
                // caller's userState.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // All four values are passed through unchanged; the args type, not this handler,
                // reads the comment out of Results.
                this.editCommentCompleted(this, new editCommentCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getFieldsForActionReturn")]
        public RemoteField[] getFieldsForAction(string in0, string in1, string in2) {
            // The three strings are sent as in0, in1, in2 in that order; swapping arguments here
            // would send them under the wrong parameter positions.
            object[] results = this.Invoke("getFieldsForAction", new object[] {
                        in0,
                        in1,
                        in2});
            // The whole array is cast at once, so a nil return element yields null rather than an
            // empty array and callers should test for both.
            return ((RemoteField[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetFieldsForAction(string in0, string in1, string in2, System.AsyncCallback callback, object asyncState) {
            // Asynchronous start of getFieldsForAction; the same three arguments, in the same
            // order, plus the callback and state handed back in the IAsyncResult.
            return this.BeginInvoke("getFieldsForAction", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteField[] EndgetFieldsForAction(System.IAsyncResult asyncResult) {
            // Blocks until the Begin call finishes and rethrows its failure, if any.
            object[] results = this.EndInvoke(asyncResult);
            // Index 0 again carries the field array, cast whole.
            return ((RemoteField[])(results[0]));
        }
        
        /// <remarks/>
        public void getFieldsForActionAsync(string in0, string in1, string in2) {
            // Delegates with a null userState to the four-argument overload.
            this.getFieldsForActionAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void getFieldsForActionAsync(string in0, string in1, string in2, object userState) {
            // Builds the completion delegate only once per client instance.
            if ((this.getFieldsForActionOperationCompleted == null)) {
                this.getFieldsForActionOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetFieldsForActionOperationCompleted);
            }
            // The reply arrives later through OngetFieldsForActionOperationCompleted, not through
            // a return value.
            this.InvokeAsync("getFieldsForAction", new object[] {
                        in0,
                        in1,
                        in2}, this.getFieldsForActionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for getFieldsForActionAsync, invoked by the base class once the reply
        /// or error is available.
        /// </summary>
        private void OngetFieldsForActionOperationCompleted(object arg) {
            // Skips everything when no handler is attached, so errors go unnoticed in that case.
            if ((this.getFieldsForActionCompleted != null)) {
                // Reinterprets the untyped argument as the base class's completion payload.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the raw results in getFieldsForActionCompletedEventArgs so subscribers get
                // typed access to the field array.
                this.getFieldsForActionCompleted(this, new getFieldsForActionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("progressWorkflowActionReturn")]
        public RemoteIssue progressWorkflowAction(string in0, string in1, string in2, RemoteFieldValue[] in3) {
            // Four arguments: three strings and a RemoteFieldValue array in in3, which is encoded
            // as a SOAP array in the fourth position.
            object[] results = this.Invoke("progressWorkflowAction", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            // The reply's element 0 is the issue as returned after the action, cast to
            // RemoteIssue; null if the element is nil.
            return ((RemoteIssue)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginprogressWorkflowAction(string in0, string in1, string in2, RemoteFieldValue[] in3, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start of progressWorkflowAction; pass the returned IAsyncResult to
            // EndprogressWorkflowAction.
            return this.BeginInvoke("progressWorkflowAction", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteIssue EndprogressWorkflowAction(System.IAsyncResult asyncResult) {
            // Rethrows any error from the asynchronous call, so ending is the only place a Begin
            // failure becomes visible.
            object[] results = this.EndInvoke(asyncResult);
            // Same index-0 unpacking as the blocking method.
            return ((RemoteIssue)(results[0]));
        }
        
        /// <remarks/>
        public void progressWorkflowActionAsync(string in0, string in1, string in2, RemoteFieldValue[] in3) {
            // Null userState overload; e.g. progressWorkflowActionAsync(a, b, c, v) becomes
            // progressWorkflowActionAsync(a, b, c, v, null).
            this.progressWorkflowActionAsync(in0, in1, in2, in3, null);
        }
        
        /// <remarks/>
        public void progressWorkflowActionAsync(string in0, string in1, string in2, RemoteFieldValue[] in3, object userState) {
            // One delegate per client instance, created on first use and reused afterwards.
            if ((this.progressWorkflowActionOperationCompleted == null)) {
                this.progressWorkflowActionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnprogressWorkflowActionOperationCompleted);
            }
            // All four arguments keep their declared order so they line up with the blocking
            // method's parameters.
            this.InvokeAsync("progressWorkflowAction", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.progressWorkflowActionOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for progressWorkflowActionAsync.
        /// </summary>
        private void OnprogressWorkflowActionOperationCompleted(object arg) {
            // Only raises the event when a handler exists.
            if ((this.progressWorkflowActionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The issue stays inside Results; progressWorkflowActionCompletedEventArgs exposes
                // it, together with the error and cancel state.
                this.progressWorkflowActionCompleted(this, new progressWorkflowActionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getIssueByIdReturn")]
        public RemoteIssue getIssueById(string in0, string in1) {
            // Sends two strings, in0 then in1, and blocks until the issue comes back or an
            // exception is thrown.
            object[] results = this.Invoke("getIssueById", new object[] {
                        in0,
                        in1});
            // Element 0 of the reply, named getIssueByIdReturn by the attribute, is the issue; a
            // nil element gives null.
            return ((RemoteIssue)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetIssueById(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            // Starts getIssueById without blocking; the callback, if any, receives the
            // IAsyncResult to pass to EndgetIssueById.
            return this.BeginInvoke("getIssueById", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteIssue EndgetIssueById(System.IAsyncResult asyncResult) {
            // Waits for completion and rethrows a transport or SOAP error from the call.
            object[] results = this.EndInvoke(asyncResult);
            // Casts element 0 to the issue, as in the blocking path.
            return ((RemoteIssue)(results[0]));
        }
        
        /// <remarks/>
        public void getIssueByIdAsync(string in0, string in1) {
            // Forwards with a null userState.
            this.getIssueByIdAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void getIssueByIdAsync(string in0, string in1, object userState) {
            // Creates the completion delegate lazily so clients that never use the event path
            // never allocate it.
            if ((this.getIssueByIdOperationCompleted == null)) {
                this.getIssueByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetIssueByIdOperationCompleted);
            }
            // Returns immediately; the issue is delivered to getIssueByIdCompleted subscribers
            // later.
            this.InvokeAsync("getIssueById", new object[] {
                        in0,
                        in1}, this.getIssueByIdOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for getIssueByIdAsync.
        /// </summary>
        private void OngetIssueByIdOperationCompleted(object arg) {
            // No subscriber, no event: the fetched issue is thrown away.
            if ((this.getIssueByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // getIssueByIdCompletedEventArgs receives the full results array and exposes the
                // issue from it.
                this.getIssueByIdCompleted(this, new getIssueByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addWorklogWithNewRemainingEstimateReturn")]
        public RemoteWorklog addWorklogWithNewRemainingEstimate(string in0, string in1, RemoteWorklog in2, string in3) {
            // Four arguments are sent: two strings, the worklog as the third, and a string as the
            // fourth; the order must match the declared parameters.
            object[] results = this.Invoke("addWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            // The server's copy of the worklog comes back at index 0 and is cast to RemoteWorklog.
            return ((RemoteWorklog)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddWorklogWithNewRemainingEstimate(string in0, string in1, RemoteWorklog in2, string in3, System.AsyncCallback callback, object asyncState) {
            // Asynchronous start with the same four arguments in the same order.
            return this.BeginInvoke("addWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteWorklog EndaddWorklogWithNewRemainingEstimate(System.IAsyncResult asyncResult) {
            // EndInvoke surfaces any failure of the asynchronous add.
            object[] results = this.EndInvoke(asyncResult);
            // Returns the worklog from element 0.
            return ((RemoteWorklog)(results[0]));
        }
        
        /// <remarks/>
        public void addWorklogWithNewRemainingEstimateAsync(string in0, string in1, RemoteWorklog in2, string in3) {
            // Null userState overload of the five-argument method.
            this.addWorklogWithNewRemainingEstimateAsync(in0, in1, in2, in3, null);
        }
        
        /// <remarks/>
        public void addWorklogWithNewRemainingEstimateAsync(string in0, string in1, RemoteWorklog in2, string in3, object userState) {
            // The completion delegate is created once and kept for later calls.
            if ((this.addWorklogWithNewRemainingEstimateOperationCompleted == null)) {
                this.addWorklogWithNewRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddWorklogWithNewRemainingEstimateOperationCompleted);
            }
            // Completion reaches subscribers through
            // OnaddWorklogWithNewRemainingEstimateOperationCompleted.
            this.InvokeAsync("addWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.addWorklogWithNewRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for addWorklogWithNewRemainingEstimateAsync.
        /// </summary>
        private void OnaddWorklogWithNewRemainingEstimateOperationCompleted(object arg) {
            // Does nothing when no handler is attached.
            if ((this.addWorklogWithNewRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes results, error, cancel flag and userState into the operation-specific
                // args so the returned worklog stays reachable.
                this.addWorklogWithNewRemainingEstimateCompleted(this, new addWorklogWithNewRemainingEstimateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addWorklogAndAutoAdjustRemainingEstimateReturn")]
        public RemoteWorklog addWorklogAndAutoAdjustRemainingEstimate(string in0, string in1, RemoteWorklog in2) {
            // Three arguments, two strings then the worklog; unlike the new-remaining-estimate
            // variant there is no fourth string.
            object[] results = this.Invoke("addWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2});
            // Index 0 holds the returned worklog.
            return ((RemoteWorklog)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddWorklogAndAutoAdjustRemainingEstimate(string in0, string in1, RemoteWorklog in2, System.AsyncCallback callback, object asyncState) {
            // Begin variant; the result must be collected with
            // EndaddWorklogAndAutoAdjustRemainingEstimate.
            return this.BeginInvoke("addWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteWorklog EndaddWorklogAndAutoAdjustRemainingEstimate(System.IAsyncResult asyncResult) {
            // Rethrows errors from the asynchronous call.
            object[] results = this.EndInvoke(asyncResult);
            // Same element-0 cast as the blocking path.
            return ((RemoteWorklog)(results[0]));
        }
        
        /// <remarks/>
        public void addWorklogAndAutoAdjustRemainingEstimateAsync(string in0, string in1, RemoteWorklog in2) {
            // Forwards with a null userState.
            this.addWorklogAndAutoAdjustRemainingEstimateAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void addWorklogAndAutoAdjustRemainingEstimateAsync(string in0, string in1, RemoteWorklog in2, object userState) {
            // Lazily builds and caches the completion delegate.
            if ((this.addWorklogAndAutoAdjustRemainingEstimateOperationCompleted == null)) {
                this.addWorklogAndAutoAdjustRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddWorklogAndAutoAdjustRemainingEstimateOperationCompleted);
            }
            // The event path; the worklog arrives in
            // addWorklogAndAutoAdjustRemainingEstimateCompletedEventArgs.
            this.InvokeAsync("addWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, this.addWorklogAndAutoAdjustRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for addWorklogAndAutoAdjustRemainingEstimateAsync.
        /// </summary>
        private void OnaddWorklogAndAutoAdjustRemainingEstimateOperationCompleted(object arg) {
            // Skipped entirely when there are no subscribers.
            if ((this.addWorklogAndAutoAdjustRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The raw results array is handed to the typed args, which exposes the worklog.
                this.addWorklogAndAutoAdjustRemainingEstimateCompleted(this, new addWorklogAndAutoAdjustRemainingEstimateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addWorklogAndRetainRemainingEstimateReturn")]
        public RemoteWorklog addWorklogAndRetainRemainingEstimate(string in0, string in1, RemoteWorklog in2) {
            // Sends two strings and a worklog; it differs from the auto-adjust variant only in the
            // operation name string.
            object[] results = this.Invoke("addWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2});
            // Element 0 is cast to RemoteWorklog.
            return ((RemoteWorklog)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddWorklogAndRetainRemainingEstimate(string in0, string in1, RemoteWorklog in2, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start; pair with EndaddWorklogAndRetainRemainingEstimate.
            return this.BeginInvoke("addWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteWorklog EndaddWorklogAndRetainRemainingEstimate(System.IAsyncResult asyncResult) {
            // Waits if needed and rethrows any failure.
            object[] results = this.EndInvoke(asyncResult);
            // Returns the worklog at index 0.
            return ((RemoteWorklog)(results[0]));
        }
        
        /// <remarks/>
        public void addWorklogAndRetainRemainingEstimateAsync(string in0, string in1, RemoteWorklog in2) {
            // Delegates with a null userState.
            this.addWorklogAndRetainRemainingEstimateAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void addWorklogAndRetainRemainingEstimateAsync(string in0, string in1, RemoteWorklog in2, object userState) {
            // Creates the completion delegate on first use only.
            if ((this.addWorklogAndRetainRemainingEstimateOperationCompleted == null)) {
                this.addWorklogAndRetainRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddWorklogAndRetainRemainingEstimateOperationCompleted);
            }
            // Completion is reported through
            // OnaddWorklogAndRetainRemainingEstimateOperationCompleted.
            this.InvokeAsync("addWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, this.addWorklogAndRetainRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for addWorklogAndRetainRemainingEstimateAsync.
        /// </summary>
        private void OnaddWorklogAndRetainRemainingEstimateOperationCompleted(object arg) {
            // No handler, no notification, even on error.
            if ((this.addWorklogAndRetainRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the results so subscribers can read the returned worklog.
                this.addWorklogAndRetainRemainingEstimateCompleted(this, new addWorklogAndRetainRemainingEstimateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteWorklogWithNewRemainingEstimate(string in0, string in1, string in2) {
            // The call returns nothing, so Invoke's result array is discarded; success is shown
            // only by the absence of an exception.
            this.Invoke("deleteWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteWorklogWithNewRemainingEstimate(string in0, string in1, string in2, System.AsyncCallback callback, object asyncState) {
            // Asynchronous start of the delete with three string arguments.
            return this.BeginInvoke("deleteWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteWorklogWithNewRemainingEstimate(System.IAsyncResult asyncResult) {
            // Called only to wait for the call and rethrow its error; there is no value to return.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteWorklogWithNewRemainingEstimateAsync(string in0, string in1, string in2) {
            // Forwards with a null userState.
            this.deleteWorklogWithNewRemainingEstimateAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void deleteWorklogWithNewRemainingEstimateAsync(string in0, string in1, string in2, object userState) {
            // The completion delegate is built once and reused.
            if ((this.deleteWorklogWithNewRemainingEstimateOperationCompleted == null)) {
                this.deleteWorklogWithNewRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteWorklogWithNewRemainingEstimateOperationCompleted);
            }
            // Completion is delivered with a plain AsyncCompletedEventArgs because no result
            // exists.
            this.InvokeAsync("deleteWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, this.deleteWorklogWithNewRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for deleteWorklogWithNewRemainingEstimateAsync.
        /// </summary>
        private void OndeleteWorklogWithNewRemainingEstimateOperationCompleted(object arg) {
            // When nothing is subscribed, a failed delete goes unreported.
            if ((this.deleteWorklogWithNewRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // invokeArgs.Results is ignored; only the error, cancel flag and userState are
                // passed on.
                this.deleteWorklogWithNewRemainingEstimateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteWorklogAndAutoAdjustRemainingEstimate(string in0, string in1) {
            // Two string arguments; the void result means failures appear only as exceptions.
            this.Invoke("deleteWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteWorklogAndAutoAdjustRemainingEstimate(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            // Begin variant of the delete; end it with
            // EnddeleteWorklogAndAutoAdjustRemainingEstimate to observe errors.
            return this.BeginInvoke("deleteWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteWorklogAndAutoAdjustRemainingEstimate(System.IAsyncResult asyncResult) {
            // Rethrows any failure; returns nothing on success.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteWorklogAndAutoAdjustRemainingEstimateAsync(string in0, string in1) {
            // Null userState overload.
            this.deleteWorklogAndAutoAdjustRemainingEstimateAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void deleteWorklogAndAutoAdjustRemainingEstimateAsync(string in0, string in1, object userState) {
            // Lazy, one-time creation of the completion delegate.
            if ((this.deleteWorklogAndAutoAdjustRemainingEstimateOperationCompleted == null)) {
                this.deleteWorklogAndAutoAdjustRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteWorklogAndAutoAdjustRemainingEstimateOperationCompleted);
            }
            // Completion arrives as a plain AsyncCompletedEventArgs.
            this.InvokeAsync("deleteWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1}, this.deleteWorklogAndAutoAdjustRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for deleteWorklogAndAutoAdjustRemainingEstimateAsync.
        /// </summary>
        private void OndeleteWorklogAndAutoAdjustRemainingEstimateOperationCompleted(object arg) {
            // Only raises the event if a handler is attached.
            if ((this.deleteWorklogAndAutoAdjustRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // No result is carried, so the generic args type is enough.
                this.deleteWorklogAndAutoAdjustRemainingEstimateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteWorklogAndRetainRemainingEstimate(string in0, string in1) {
            // Same shape as the auto-adjust delete; only the operation name string differs.
            this.Invoke("deleteWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteWorklogAndRetainRemainingEstimate(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start of the delete.
            return this.BeginInvoke("deleteWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteWorklogAndRetainRemainingEstimate(System.IAsyncResult asyncResult) {
            // Waits for completion and rethrows any error.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteWorklogAndRetainRemainingEstimateAsync(string in0, string in1) {
            // Forwards with a null userState.
            this.deleteWorklogAndRetainRemainingEstimateAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void deleteWorklogAndRetainRemainingEstimateAsync(string in0, string in1, object userState) {
            // Creates the completion delegate once.
            if ((this.deleteWorklogAndRetainRemainingEstimateOperationCompleted == null)) {
                this.deleteWorklogAndRetainRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteWorklogAndRetainRemainingEstimateOperationCompleted);
            }
            // Reports completion through
            // OndeleteWorklogAndRetainRemainingEstimateOperationCompleted.
            this.InvokeAsync("deleteWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1}, this.deleteWorklogAndRetainRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for deleteWorklogAndRetainRemainingEstimateAsync.
        /// </summary>
        private void OndeleteWorklogAndRetainRemainingEstimateOperationCompleted(object arg) {
            // Errors are lost when there is no subscriber.
            if ((this.deleteWorklogAndRetainRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Passes error, cancel flag and userState; Results is not used.
                this.deleteWorklogAndRetainRemainingEstimateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void updateWorklogWithNewRemainingEstimate(string in0, RemoteWorklog in1, string in2) {
            // The worklog comes second here, between the two strings, unlike the add methods where
            // it is third.
            this.Invoke("updateWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateWorklogWithNewRemainingEstimate(string in0, RemoteWorklog in1, string in2, System.AsyncCallback callback, object asyncState) {
            // Asynchronous start with the same argument order.
            return this.BeginInvoke("updateWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateWorklogWithNewRemainingEstimate(System.IAsyncResult asyncResult) {
            // Rethrows a failure from the update; nothing is returned.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateWorklogWithNewRemainingEstimateAsync(string in0, RemoteWorklog in1, string in2) {
            // Null userState overload.
            this.updateWorklogWithNewRemainingEstimateAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void updateWorklogWithNewRemainingEstimateAsync(string in0, RemoteWorklog in1, string in2, object userState) {
            // Delegate created on first use and kept.
            if ((this.updateWorklogWithNewRemainingEstimateOperationCompleted == null)) {
                this.updateWorklogWithNewRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateWorklogWithNewRemainingEstimateOperationCompleted);
            }
            // The update reports only success or failure, through a plain AsyncCompletedEventArgs.
            this.InvokeAsync("updateWorklogWithNewRemainingEstimate", new object[] {
                        in0,
                        in1,
                        in2}, this.updateWorklogWithNewRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for updateWorklogWithNewRemainingEstimateAsync.
        /// </summary>
        private void OnupdateWorklogWithNewRemainingEstimateOperationCompleted(object arg) {
            // Silent when nobody is subscribed.
            if ((this.updateWorklogWithNewRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Only error, cancellation and userState reach subscribers.
                this.updateWorklogWithNewRemainingEstimateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void updateWorklogAndAutoAdjustRemainingEstimate(string in0, RemoteWorklog in1) {
            // Two arguments, a string and the worklog; void result.
            this.Invoke("updateWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateWorklogAndAutoAdjustRemainingEstimate(string in0, RemoteWorklog in1, System.AsyncCallback callback, object asyncState) {
            // Begin variant of the update.
            return this.BeginInvoke("updateWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateWorklogAndAutoAdjustRemainingEstimate(System.IAsyncResult asyncResult) {
            // Waits and rethrows any error.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateWorklogAndAutoAdjustRemainingEstimateAsync(string in0, RemoteWorklog in1) {
            // Forwards with a null userState.
            this.updateWorklogAndAutoAdjustRemainingEstimateAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void updateWorklogAndAutoAdjustRemainingEstimateAsync(string in0, RemoteWorklog in1, object userState) {
            // Lazy creation of the completion delegate.
            if ((this.updateWorklogAndAutoAdjustRemainingEstimateOperationCompleted == null)) {
                this.updateWorklogAndAutoAdjustRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateWorklogAndAutoAdjustRemainingEstimateOperationCompleted);
            }
            // Completion is reported without a result value.
            this.InvokeAsync("updateWorklogAndAutoAdjustRemainingEstimate", new object[] {
                        in0,
                        in1}, this.updateWorklogAndAutoAdjustRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for updateWorklogAndAutoAdjustRemainingEstimateAsync.
        /// </summary>
        private void OnupdateWorklogAndAutoAdjustRemainingEstimateOperationCompleted(object arg) {
            // Does nothing without a subscriber.
            if ((this.updateWorklogAndAutoAdjustRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Generic args suffice because the operation returns nothing.
                this.updateWorklogAndAutoAdjustRemainingEstimateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void updateWorklogAndRetainRemainingEstimate(string in0, RemoteWorklog in1) {
            // Same arguments as the auto-adjust update; only the name string differs.
            this.Invoke("updateWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateWorklogAndRetainRemainingEstimate(string in0, RemoteWorklog in1, System.AsyncCallback callback, object asyncState) {
            // Non-blocking start of the update.
            return this.BeginInvoke("updateWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndupdateWorklogAndRetainRemainingEstimate(System.IAsyncResult asyncResult) {
            // Rethrows any failure from the call.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void updateWorklogAndRetainRemainingEstimateAsync(string in0, RemoteWorklog in1) {
            // Null userState overload.
            this.updateWorklogAndRetainRemainingEstimateAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void updateWorklogAndRetainRemainingEstimateAsync(string in0, RemoteWorklog in1, object userState) {
            // Delegate built once and cached.
            if ((this.updateWorklogAndRetainRemainingEstimateOperationCompleted == null)) {
                this.updateWorklogAndRetainRemainingEstimateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateWorklogAndRetainRemainingEstimateOperationCompleted);
            }
            // Completion flows to OnupdateWorklogAndRetainRemainingEstimateOperationCompleted.
            this.InvokeAsync("updateWorklogAndRetainRemainingEstimate", new object[] {
                        in0,
                        in1}, this.updateWorklogAndRetainRemainingEstimateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for updateWorklogAndRetainRemainingEstimateAsync.
        /// </summary>
        private void OnupdateWorklogAndRetainRemainingEstimateOperationCompleted(object arg) {
            // No subscriber means an update error goes unseen.
            if ((this.updateWorklogAndRetainRemainingEstimateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards error, cancel flag and userState only.
                this.updateWorklogAndRetainRemainingEstimateCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getWorklogsReturn")]
        public RemoteWorklog[] getWorklogs(string in0, string in1) {
            // Sends two strings and blocks until the worklog array returns or an exception is
            // thrown.
            object[] results = this.Invoke("getWorklogs", new object[] {
                        in0,
                        in1});
            // The array at index 0 is cast whole; a nil return element yields null, so callers
            // should check before iterating.
            return ((RemoteWorklog[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetWorklogs(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            // Begin variant; collect the array with EndgetWorklogs.
            return this.BeginInvoke("getWorklogs", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteWorklog[] EndgetWorklogs(System.IAsyncResult asyncResult) {
            // Waits if still running and rethrows any error.
            object[] results = this.EndInvoke(asyncResult);
            // Returns the worklog array from element 0.
            return ((RemoteWorklog[])(results[0]));
        }
        
        /// <remarks/>
        public void getWorklogsAsync(string in0, string in1) {
            // Forwards with a null userState.
            this.getWorklogsAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void getWorklogsAsync(string in0, string in1, object userState) {
            // The completion delegate is created on the first call and reused afterwards.
            if ((this.getWorklogsOperationCompleted == null)) {
                this.getWorklogsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetWorklogsOperationCompleted);
            }
            // Returns immediately; the worklog array is delivered later through the cached
            // completion callback.
            this.InvokeAsync("getWorklogs", new object[] {
                        in0,
                        in1}, this.getWorklogsOperationCompleted, userState);
        }
    }
}
