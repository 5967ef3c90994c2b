#pragma warning disable 1591

namespace Velrevio.TFS.Jira {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.Xml;
    
    
    public partial class JiraSoapServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The base class posts this callback to the SynchronizationContext it captured when the
        /// getWorklogs async call started. It raises getWorklogsCompleted only when a handler is
        /// attached. With no handler, the outcome is dropped, including any error, and nothing is
        /// thrown.
        /// </summary>
        private void OngetWorklogsOperationCompleted(object arg) {
            if ((this.getWorklogsCompleted != null)) {
                // The base class hands its SendOrPostCallback an InvokeCompletedEventArgs, so this
                // cast holds. Results is the deserialized reply array with the return value at
                // index 0, and Error holds any SOAP fault or transport exception in place of a
                // throw.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getWorklogsCompleted(this, new getWorklogsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// RPC-style binding: the empty first argument is the SOAPAction header value, and request
        /// and response bodies are qualified with different namespaces. The SoapElement on the
        /// return gives the element name the serializer reads the bool from in the reply.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("hasPermissionToCreateWorklogReturn")]
        public bool hasPermissionToCreateWorklog(string in0, string in1) {
            // Invoke looks up this method's SOAP metadata by the string name, so the literal has
            // to stay equal to the C# method name. Elements are bound to in0 and in1 by position.
            // The call blocks until the response arrives and raises a SoapException for a SOAP
            // fault.
            object[] results = this.Invoke("hasPermissionToCreateWorklog", new object[] {
                        in0,
                        in1});
            // Element 0 is the deserialized return value. Unboxing needs it to be a bool, and the
            // serializer builds it from this method's declared return type.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Sends the same request without blocking the caller. callback runs on whatever thread
        /// completes the request, not on a captured context. asyncState is stored on the returned
        /// IAsyncResult as AsyncState.
        /// </summary>
        public System.IAsyncResult BeginhasPermissionToCreateWorklog(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("hasPermissionToCreateWorklog", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Takes the IAsyncResult from BeginhasPermissionToCreateWorklog. EndInvoke waits if the
        /// call is still running and rethrows any fault or transport error here, so errors surface
        /// at End rather than at Begin.
        /// </summary>
        public bool EndhasPermissionToCreateWorklog(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Event-based form with no state token. The null userState means the completion event
        /// reports null UserState, and CancelAsync cannot single out this call.
        /// </summary>
        public void hasPermissionToCreateWorklogAsync(string in0, string in1) {
            this.hasPermissionToCreateWorklogAsync(in0, in1, null);
        }
        
        /// <summary>
        /// The completion delegate is created on the first call and kept in a field, so every later
        /// call on this proxy instance reuses it. InvokeAsync captures the current
        /// SynchronizationContext, so hasPermissionToCreateWorklogCompleted fires on the context
        /// that started the call, such as a UI thread.
        /// </summary>
        public void hasPermissionToCreateWorklogAsync(string in0, string in1, object userState) {
            if ((this.hasPermissionToCreateWorklogOperationCompleted == null)) {
                this.hasPermissionToCreateWorklogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnhasPermissionToCreateWorklogOperationCompleted);
            }
            // userState is the key the base class uses to track this pending call and the value
            // CancelAsync takes. Give each concurrent call its own non-null object if it must be
            // cancelled on its own or told apart in the handler.
            this.InvokeAsync("hasPermissionToCreateWorklog", new object[] {
                        in0,
                        in1}, this.hasPermissionToCreateWorklogOperationCompleted, userState);
        }
        
        /// <summary>
        /// Hands Results, Error, Cancelled and UserState to
        /// hasPermissionToCreateWorklogCompletedEventArgs. The bool answer is Results[0].
        /// </summary>
        private void OnhasPermissionToCreateWorklogOperationCompleted(object arg) {
            if ((this.hasPermissionToCreateWorklogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.hasPermissionToCreateWorklogCompleted(this, new hasPermissionToCreateWorklogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Same binding as the create-permission check, but the reply value is read from the
        /// element named hasPermissionToDeleteWorklogReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("hasPermissionToDeleteWorklogReturn")]
        public bool hasPermissionToDeleteWorklog(string in0, string in1) {
            // The array is typed object[], so swapping in0 and in1 here still compiles, yet it
            // sends each value under the other parameter's name.
            object[] results = this.Invoke("hasPermissionToDeleteWorklog", new object[] {
                        in0,
                        in1});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Pass the returned IAsyncResult to EndhasPermissionToDeleteWorklog to collect the bool.
        /// The callback can read asyncState from its AsyncState property.
        /// </summary>
        public System.IAsyncResult BeginhasPermissionToDeleteWorklog(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("hasPermissionToDeleteWorklog", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks if the request has not finished yet. A fault raised during the call is rethrown
        /// here.
        /// </summary>
        public bool EndhasPermissionToDeleteWorklog(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void hasPermissionToDeleteWorklogAsync(string in0, string in1) {
            this.hasPermissionToDeleteWorklogAsync(in0, in1, null);
        }
        
        public void hasPermissionToDeleteWorklogAsync(string in0, string in1, object userState) {
            // One delegate per operation, shared by every asynchronous call made through this
            // proxy instance once it has been created.
            if ((this.hasPermissionToDeleteWorklogOperationCompleted == null)) {
                this.hasPermissionToDeleteWorklogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnhasPermissionToDeleteWorklogOperationCompleted);
            }
            this.InvokeAsync("hasPermissionToDeleteWorklog", new object[] {
                        in0,
                        in1}, this.hasPermissionToDeleteWorklogOperationCompleted, userState);
        }
        
        /// <summary>
        /// A call cancelled through CancelAsync also ends here, with Cancelled set to true. This
        /// method forwards the flag without inspecting Results.
        /// </summary>
        private void OnhasPermissionToDeleteWorklogOperationCompleted(object arg) {
            if ((this.hasPermissionToDeleteWorklogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.hasPermissionToDeleteWorklogCompleted(this, new hasPermissionToDeleteWorklogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Reply value comes from hasPermissionToUpdateWorklogReturn, under the response namespace
        /// shared by every operation here.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("hasPermissionToUpdateWorklogReturn")]
        public bool hasPermissionToUpdateWorklog(string in0, string in1) {
            // On a SOAP fault the server's message is carried in the thrown SoapException, and no
            // results array is returned.
            object[] results = this.Invoke("hasPermissionToUpdateWorklog", new object[] {
                        in0,
                        in1});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginhasPermissionToUpdateWorklog(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("hasPermissionToUpdateWorklog", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Blocks the calling thread until the request started by BeginhasPermissionToUpdateWorklog
        /// finishes, then yields its bool.
        /// </summary>
        public bool EndhasPermissionToUpdateWorklog(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void hasPermissionToUpdateWorklogAsync(string in0, string in1) {
            this.hasPermissionToUpdateWorklogAsync(in0, in1, null);
        }
        
        /// <summary>
        /// The cached delegate routes completion to
        /// OnhasPermissionToUpdateWorklogOperationCompleted, on the context current at this call.
        /// </summary>
        public void hasPermissionToUpdateWorklogAsync(string in0, string in1, object userState) {
            if ((this.hasPermissionToUpdateWorklogOperationCompleted == null)) {
                this.hasPermissionToUpdateWorklogOperationCompleted = new System.Threading.SendOrPostCallback(this.OnhasPermissionToUpdateWorklogOperationCompleted);
            }
            this.InvokeAsync("hasPermissionToUpdateWorklog", new object[] {
                        in0,
                        in1}, this.hasPermissionToUpdateWorklogOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises hasPermissionToUpdateWorklogCompleted only when a handler is attached. The
        /// boolean result stays in Results[0].
        /// </summary>
        private void OnhasPermissionToUpdateWorklogOperationCompleted(object arg) {
            if ((this.hasPermissionToUpdateWorklogCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.hasPermissionToUpdateWorklogCompleted(this, new hasPermissionToUpdateWorklogCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns a DateTime read from the element getResolutionDateByKeyReturn, with both string
        /// arguments sent in order.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getResolutionDateByKeyReturn")]
        public System.DateTime getResolutionDateByKey(string in0, string in1) {
            object[] results = this.Invoke("getResolutionDateByKey", new object[] {
                        in0,
                        in1});
            // The SOAP dateTime in the reply is deserialized straight to System.DateTime. This
            // method applies no time-zone conversion, so callers see the Kind the serializer
            // assigns.
            return ((System.DateTime)(results[0]));
        }
        
        public System.IAsyncResult BegingetResolutionDateByKey(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getResolutionDateByKey", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Unboxes the DateTime from element 0 of the reply. Errors from the call are rethrown by
        /// EndInvoke before that cast.
        /// </summary>
        public System.DateTime EndgetResolutionDateByKey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.DateTime)(results[0]));
        }
        
        public void getResolutionDateByKeyAsync(string in0, string in1) {
            this.getResolutionDateByKeyAsync(in0, in1, null);
        }
        
        /// <summary>
        /// Completion is delivered through getResolutionDateByKeyCompleted, with userState echoed
        /// back as UserState.
        /// </summary>
        public void getResolutionDateByKeyAsync(string in0, string in1, object userState) {
            if ((this.getResolutionDateByKeyOperationCompleted == null)) {
                this.getResolutionDateByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetResolutionDateByKeyOperationCompleted);
            }
            this.InvokeAsync("getResolutionDateByKey", new object[] {
                        in0,
                        in1}, this.getResolutionDateByKeyOperationCompleted, userState);
        }
        
        private void OngetResolutionDateByKeyOperationCompleted(object arg) {
            if ((this.getResolutionDateByKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getResolutionDateByKeyCompleted(this, new getResolutionDateByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// A separately named operation, not an overload of getResolutionDateByKey, which matters
        /// because Invoke resolves methods by their string name. in1 here is a long rather than a
        /// string.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getResolutionDateByIdReturn")]
        public System.DateTime getResolutionDateById(string in0, long in1) {
            // in1 is boxed into the object array, but the serializer writes it as a long because
            // the parameter types come from this signature.
            object[] results = this.Invoke("getResolutionDateById", new object[] {
                        in0,
                        in1});
            return ((System.DateTime)(results[0]));
        }
        
        public System.IAsyncResult BegingetResolutionDateById(string in0, long in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getResolutionDateById", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Same shape as EndgetResolutionDateByKey. The DateTime is element 0 of the array
        /// EndInvoke returns.
        /// </summary>
        public System.DateTime EndgetResolutionDateById(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((System.DateTime)(results[0]));
        }
        
        public void getResolutionDateByIdAsync(string in0, long in1) {
            this.getResolutionDateByIdAsync(in0, in1, null);
        }
        
        /// <summary>
        /// Uses its own delegate field, separate from the ByKey variant, so each operation's
        /// completion routes to its own handler.
        /// </summary>
        public void getResolutionDateByIdAsync(string in0, long in1, object userState) {
            if ((this.getResolutionDateByIdOperationCompleted == null)) {
                this.getResolutionDateByIdOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetResolutionDateByIdOperationCompleted);
            }
            this.InvokeAsync("getResolutionDateById", new object[] {
                        in0,
                        in1}, this.getResolutionDateByIdOperationCompleted, userState);
        }
        
        /// <summary>
        /// Typed args from getResolutionDateByIdCompletedEventArgs carry the DateTime in
        /// Results[0].
        /// </summary>
        private void OngetResolutionDateByIdOperationCompleted(object arg) {
            if ((this.getResolutionDateByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getResolutionDateByIdCompleted(this, new getResolutionDateByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Reply element getIssueCountForFilterReturn is deserialized as a long, matching the
        /// declared return type.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getIssueCountForFilterReturn")]
        public long getIssueCountForFilter(string in0, string in1) {
            object[] results = this.Invoke("getIssueCountForFilter", new object[] {
                        in0,
                        in1});
            // Unboxing to long needs the boxed value to be exactly a long. It is, because the
            // serializer builds it from this method's return type.
            return ((long)(results[0]));
        }
        
        public System.IAsyncResult BegingetIssueCountForFilter(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getIssueCountForFilter", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        public long EndgetIssueCountForFilter(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((long)(results[0]));
        }
        
        public void getIssueCountForFilterAsync(string in0, string in1) {
            this.getIssueCountForFilterAsync(in0, in1, null);
        }
        
        /// <summary>
        /// Event-based form. The count reaches handlers of getIssueCountForFilterCompleted through
        /// Results[0].
        /// </summary>
        public void getIssueCountForFilterAsync(string in0, string in1, object userState) {
            if ((this.getIssueCountForFilterOperationCompleted == null)) {
                this.getIssueCountForFilterOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetIssueCountForFilterOperationCompleted);
            }
            this.InvokeAsync("getIssueCountForFilter", new object[] {
                        in0,
                        in1}, this.getIssueCountForFilterOperationCompleted, userState);
        }
        
        private void OngetIssueCountForFilterOperationCompleted(object arg) {
            if ((this.getIssueCountForFilterCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getIssueCountForFilterCompleted(this, new getIssueCountForFilterCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns an array of RemoteIssue objects deserialized from the element
        /// getIssuesFromTextSearchReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getIssuesFromTextSearchReturn")]
        public RemoteIssue[] getIssuesFromTextSearch(string in0, string in1) {
            object[] results = this.Invoke("getIssuesFromTextSearch", new object[] {
                        in0,
                        in1});
            // A reference cast on an array. An empty reply array gives a zero-length
            // RemoteIssue[], and a nil reply gives null, so callers should check before indexing.
            return ((RemoteIssue[])(results[0]));
        }
        
        public System.IAsyncResult BegingetIssuesFromTextSearch(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getIssuesFromTextSearch", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Same cast as the blocking form. Any exception from the remote call surfaces from
        /// EndInvoke first.
        /// </summary>
        public RemoteIssue[] EndgetIssuesFromTextSearch(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssue[])(results[0]));
        }
        
        public void getIssuesFromTextSearchAsync(string in0, string in1) {
            this.getIssuesFromTextSearchAsync(in0, in1, null);
        }
        
        /// <summary>
        /// The delegate field for this operation is set on first use and reused for every later
        /// call.
        /// </summary>
        public void getIssuesFromTextSearchAsync(string in0, string in1, object userState) {
            if ((this.getIssuesFromTextSearchOperationCompleted == null)) {
                this.getIssuesFromTextSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetIssuesFromTextSearchOperationCompleted);
            }
            this.InvokeAsync("getIssuesFromTextSearch", new object[] {
                        in0,
                        in1}, this.getIssuesFromTextSearchOperationCompleted, userState);
        }
        
        private void OngetIssuesFromTextSearchOperationCompleted(object arg) {
            if ((this.getIssuesFromTextSearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getIssuesFromTextSearchCompleted(this, new getIssuesFromTextSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Four-parameter search whose reply element is getIssuesFromTextSearchWithProjectReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getIssuesFromTextSearchWithProjectReturn")]
        public RemoteIssue[] getIssuesFromTextSearchWithProject(string in0, string[] in1, string in2, int in3) {
            // in1 is a string[], written as a SOAP-encoded array, and in3 is an int boxed into the
            // object array. Order stays in0, in1, in2, in3 to match the signature.
            object[] results = this.Invoke("getIssuesFromTextSearchWithProject", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            return ((RemoteIssue[])(results[0]));
        }
        
        public System.IAsyncResult BegingetIssuesFromTextSearchWithProject(string in0, string[] in1, string in2, int in3, System.AsyncCallback callback, object asyncState) {
            // The argument list for BeginInvoke has to match the blocking form exactly, element
            // for element. Both serialize against the same method metadata.
            return this.BeginInvoke("getIssuesFromTextSearchWithProject", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        public RemoteIssue[] EndgetIssuesFromTextSearchWithProject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssue[])(results[0]));
        }
        
        public void getIssuesFromTextSearchWithProjectAsync(string in0, string[] in1, string in2, int in3) {
            this.getIssuesFromTextSearchWithProjectAsync(in0, in1, in2, in3, null);
        }
        
        /// <summary>
        /// Forwards all four arguments plus userState. The RemoteIssue[] comes back through
        /// getIssuesFromTextSearchWithProjectCompleted.
        /// </summary>
        public void getIssuesFromTextSearchWithProjectAsync(string in0, string[] in1, string in2, int in3, object userState) {
            if ((this.getIssuesFromTextSearchWithProjectOperationCompleted == null)) {
                this.getIssuesFromTextSearchWithProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetIssuesFromTextSearchWithProjectOperationCompleted);
            }
            this.InvokeAsync("getIssuesFromTextSearchWithProject", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.getIssuesFromTextSearchWithProjectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the completion data in getIssuesFromTextSearchWithProjectCompletedEventArgs before
        /// raising the event.
        /// </summary>
        private void OngetIssuesFromTextSearchWithProjectOperationCompleted(object arg) {
            if ((this.getIssuesFromTextSearchWithProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getIssuesFromTextSearchWithProjectCompleted(this, new getIssuesFromTextSearchWithProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Three-parameter search returning RemoteIssue[] from the element
        /// getIssuesFromJqlSearchReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getIssuesFromJqlSearchReturn")]
        public RemoteIssue[] getIssuesFromJqlSearch(string in0, string in1, int in2) {
            // Example: getIssuesFromJqlSearch("x", "y", 5) builds { "x", "y", 5 } with 5 boxed as
            // an int. The request names the three values in0, in1 and in2, and element 0 of the
            // reply becomes the returned array.
            object[] results = this.Invoke("getIssuesFromJqlSearch", new object[] {
                        in0,
                        in1,
                        in2});
            return ((RemoteIssue[])(results[0]));
        }
        
        public System.IAsyncResult BegingetIssuesFromJqlSearch(string in0, string in1, int in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getIssuesFromJqlSearch", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <summary>
        /// Casting element 0 to RemoteIssue[] gives null when the reply held no array.
        /// </summary>
        public RemoteIssue[] EndgetIssuesFromJqlSearch(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssue[])(results[0]));
        }
        
        public void getIssuesFromJqlSearchAsync(string in0, string in1, int in2) {
            this.getIssuesFromJqlSearchAsync(in0, in1, in2, null);
        }
        
        /// <summary>
        /// Passing the same non-null userState to two overlapping calls stops CancelAsync and the
        /// handler from telling them apart. Use a fresh object for each call.
        /// </summary>
        public void getIssuesFromJqlSearchAsync(string in0, string in1, int in2, object userState) {
            if ((this.getIssuesFromJqlSearchOperationCompleted == null)) {
                this.getIssuesFromJqlSearchOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetIssuesFromJqlSearchOperationCompleted);
            }
            this.InvokeAsync("getIssuesFromJqlSearch", new object[] {
                        in0,
                        in1,
                        in2}, this.getIssuesFromJqlSearchOperationCompleted, userState);
        }
        
        /// <summary>
        /// Results[0] holds the RemoteIssue[], passed to getIssuesFromJqlSearchCompletedEventArgs.
        /// </summary>
        private void OngetIssuesFromJqlSearchOperationCompleted(object arg) {
            if ((this.getIssuesFromJqlSearchCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getIssuesFromJqlSearchCompleted(this, new getIssuesFromJqlSearchCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// A void operation, so there is no SoapElement on a return. Success is shown only by the
        /// call returning without an exception.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteUser(string in0, string in1) {
            // The results array from Invoke is discarded because the operation declares no return
            // value.
            this.Invoke("deleteUser", new object[] {
                        in0,
                        in1});
        }
        
        public System.IAsyncResult BegindeleteUser(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteUser", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// EndInvoke is still needed here to finish the call and surface any fault, even though
        /// there is nothing to return.
        /// </summary>
        public void EnddeleteUser(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void deleteUserAsync(string in0, string in1) {
            this.deleteUserAsync(in0, in1, null);
        }
        
        /// <summary>
        /// Starts deleteUser asynchronously. Completion reports only error, cancellation and
        /// userState.
        /// </summary>
        public void deleteUserAsync(string in0, string in1, object userState) {
            if ((this.deleteUserOperationCompleted == null)) {
                this.deleteUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteUserOperationCompleted);
            }
            this.InvokeAsync("deleteUser", new object[] {
                        in0,
                        in1}, this.deleteUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Void operations complete with plain AsyncCompletedEventArgs, which carries no Results. A
        /// fault shows up only in Error, and handlers must check it to learn whether the deletion
        /// happened.
        /// </summary>
        private void OndeleteUserOperationCompleted(object arg) {
            if ((this.deleteUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteUserCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Void operation taking three strings. As with deleteUser, the only sign of success is the
        /// absence of an exception.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteGroup(string in0, string in1, string in2) {
            // Arguments go in order in0, in1, in2. Nothing is read back from the reply.
            this.Invoke("deleteGroup", new object[] {
                        in0,
                        in1,
                        in2});
        }
        
        public System.IAsyncResult BegindeleteGroup(string in0, string in1, string in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteGroup", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes the call begun by BegindeleteGroup and rethrows any error from it.
        /// </summary>
        public void EnddeleteGroup(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void deleteGroupAsync(string in0, string in1, string in2) {
            this.deleteGroupAsync(in0, in1, in2, null);
        }
        
        /// <summary>
        /// Event-based form. deleteGroupCompleted receives AsyncCompletedEventArgs without a result
        /// payload.
        /// </summary>
        public void deleteGroupAsync(string in0, string in1, string in2, object userState) {
            if ((this.deleteGroupOperationCompleted == null)) {
                this.deleteGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteGroupOperationCompleted);
            }
            this.InvokeAsync("deleteGroup", new object[] {
                        in0,
                        in1,
                        in2}, this.deleteGroupOperationCompleted, userState);
        }
        
        private void OndeleteGroupOperationCompleted(object arg) {
            if ((this.deleteGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteGroupCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Single-argument void operation. The reply carries no value.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        public void refreshCustomFields(string in0) {
            // Invoke takes parameters as an array even for one argument, hence the one-element
            // array.
            this.Invoke("refreshCustomFields", new object[] {
                        in0});
        }
        
        public System.IAsyncResult BeginrefreshCustomFields(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("refreshCustomFields", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <summary>
        /// Needed to close the asynchronous call and observe errors, although there is no result.
        /// </summary>
        public void EndrefreshCustomFields(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        public void refreshCustomFieldsAsync(string in0) {
            this.refreshCustomFieldsAsync(in0, null);
        }
        
        /// <summary>
        /// Caches its delegate like the other operations, then starts the call with userState as
        /// its tracking key.
        /// </summary>
        public void refreshCustomFieldsAsync(string in0, object userState) {
            if ((this.refreshCustomFieldsOperationCompleted == null)) {
                this.refreshCustomFieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnrefreshCustomFieldsOperationCompleted);
            }
            this.InvokeAsync("refreshCustomFields", new object[] {
                        in0}, this.refreshCustomFieldsOperationCompleted, userState);
        }
        
        private void OnrefreshCustomFieldsOperationCompleted(object arg) {
            if ((this.refreshCustomFieldsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.refreshCustomFieldsCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns RemoteFilter[] from the element getSavedFiltersReturn, taking a single string
        /// argument.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getSavedFiltersReturn")]
        public RemoteFilter[] getSavedFilters(string in0) {
            object[] results = this.Invoke("getSavedFilters", new object[] {
                        in0});
            // A reference cast. A nil reply gives null rather than an empty array.
            return ((RemoteFilter[])(results[0]));
        }
        
        public System.IAsyncResult BegingetSavedFilters(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSavedFilters", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <summary>
        /// Collects the RemoteFilter[] from a call begun with BegingetSavedFilters.
        /// </summary>
        public RemoteFilter[] EndgetSavedFilters(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteFilter[])(results[0]));
        }
        
        public void getSavedFiltersAsync(string in0) {
            this.getSavedFiltersAsync(in0, null);
        }
        
        /// <summary>
        /// Completion is raised through getSavedFiltersCompleted, with the array in Results[0].
        /// </summary>
        public void getSavedFiltersAsync(string in0, object userState) {
            if ((this.getSavedFiltersOperationCompleted == null)) {
                this.getSavedFiltersOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSavedFiltersOperationCompleted);
            }
            this.InvokeAsync("getSavedFilters", new object[] {
                        in0}, this.getSavedFiltersOperationCompleted, userState);
        }
        
        private void OngetSavedFiltersOperationCompleted(object arg) {
            if ((this.getSavedFiltersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSavedFiltersCompleted(this, new getSavedFiltersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Four arguments, two of them string arrays. The reply element
        /// addBase64EncodedAttachmentsToIssueReturn holds a bool.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addBase64EncodedAttachmentsToIssueReturn")]
        public bool addBase64EncodedAttachmentsToIssue(string in0, string in1, string[] in2, string[] in3) {
            // in2 and in3 are sent exactly as given, each serialized as its own SOAP-encoded
            // array. This method neither encodes the strings nor checks that the two arrays have
            // the same length.
            object[] results = this.Invoke("addBase64EncodedAttachmentsToIssue", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            return ((bool)(results[0]));
        }
        
        public System.IAsyncResult BeginaddBase64EncodedAttachmentsToIssue(string in0, string in1, string[] in2, string[] in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addBase64EncodedAttachmentsToIssue", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }
        
        /// <summary>
        /// Unboxes the bool from element 0. Transport or SOAP errors are rethrown by EndInvoke
        /// before that.
        /// </summary>
        public bool EndaddBase64EncodedAttachmentsToIssue(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        public void addBase64EncodedAttachmentsToIssueAsync(string in0, string in1, string[] in2, string[] in3) {
            this.addBase64EncodedAttachmentsToIssueAsync(in0, in1, in2, in3, null);
        }
        
        /// <summary>
        /// Starts the upload asynchronously. The arrays are held by reference until serialization,
        /// so changing them before the request is written can change what is sent.
        /// </summary>
        public void addBase64EncodedAttachmentsToIssueAsync(string in0, string in1, string[] in2, string[] in3, object userState) {
            if ((this.addBase64EncodedAttachmentsToIssueOperationCompleted == null)) {
                this.addBase64EncodedAttachmentsToIssueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddBase64EncodedAttachmentsToIssueOperationCompleted);
            }
            this.InvokeAsync("addBase64EncodedAttachmentsToIssue", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.addBase64EncodedAttachmentsToIssueOperationCompleted, userState);
        }
        
        /// <summary>
        /// Passes the completion data to addBase64EncodedAttachmentsToIssueCompletedEventArgs. The
        /// bool is Results[0].
        /// </summary>
        private void OnaddBase64EncodedAttachmentsToIssueOperationCompleted(object arg) {
            if ((this.addBase64EncodedAttachmentsToIssueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addBase64EncodedAttachmentsToIssueCompleted(this, new addBase64EncodedAttachmentsToIssueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends a RemoteProject and gets a RemoteProject back from the element
        /// createProjectFromObjectReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("createProjectFromObjectReturn")]
        public RemoteProject createProjectFromObject(string in0, RemoteProject in1) {
            // in1 is serialized member by member with SOAP encoding, so RemoteProject has to be
            // serializable by XmlSerializer. The returned object is built from the reply.
            object[] results = this.Invoke("createProjectFromObject", new object[] {
                        in0,
                        in1});
            return ((RemoteProject)(results[0]));
        }
        
        public System.IAsyncResult BegincreateProjectFromObject(string in0, RemoteProject in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createProjectFromObject", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <summary>
        /// Casts element 0 to RemoteProject. That gives null if the reply held a nil project.
        /// </summary>
        public RemoteProject EndcreateProjectFromObject(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProject)(results[0]));
        }
        
        public void createProjectFromObjectAsync(string in0, RemoteProject in1) {
            this.createProjectFromObjectAsync(in0, in1, null);
        }
        
        /// <summary>
        /// The delegate cache and userState tracking follow the same rules as every other
        /// asynchronous operation on this proxy.
        /// </summary>
        public void createProjectFromObjectAsync(string in0, RemoteProject in1, object userState) {
            if ((this.createProjectFromObjectOperationCompleted == null)) {
                this.createProjectFromObjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateProjectFromObjectOperationCompleted);
            }
            this.InvokeAsync("createProjectFromObject", new object[] {
                        in0,
                        in1}, this.createProjectFromObjectOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises createProjectFromObjectCompleted with the returned project available from
        /// Results[0].
        /// </summary>
        private void OncreateProjectFromObjectOperationCompleted(object arg) {
            if ((this.createProjectFromObjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createProjectFromObjectCompleted(this, new createProjectFromObjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Single-argument call returning RemoteScheme[] from the element getSecuritySchemesReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://jira-server.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getSecuritySchemesReturn")]
        public RemoteScheme[] getSecuritySchemes(string in0) {
            object[] results = this.Invoke("getSecuritySchemes", new object[] {
                        in0});
            // Array cast on element 0. A nil reply gives null.
            return ((RemoteScheme[])(results[0]));
        }
        
        /// <summary>
        /// Starts getSecuritySchemes without blocking. Calling EndInvoke with the returned
        /// IAsyncResult yields the reply array, whose element 0 is the RemoteScheme[].
        /// </summary>
        public System.IAsyncResult BegingetSecuritySchemes(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSecuritySchemes", new object[] {
                        in0}, callback, asyncState);
        }
    }
}

#pragma warning restore 1591
