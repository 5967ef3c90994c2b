/*
 * Wraps remote operations of a SOAP RPC service for users, groups, issues, versions, components,
 * projects, configuration and priorities as methods on a SoapHttpClientProtocol subclass. Most
 * operations come in three calling styles, and each style goes through the base class. The
 * blocking method uses Invoke, the Begin/End pair uses BeginInvoke and EndInvoke, and the Async
 * method uses InvokeAsync. For Async calls, a private On...OperationCompleted handler turns the
 * completion into a ...Completed event. The per-instance state they share is one
 * SendOrPostCallback field per operation, created on first async use, plus those events. An End
 * method must be given the IAsyncResult returned by its own Begin call.
 */
namespace Velrevio.TFS.Jira {
    public partial class JiraSoapServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("createUserReturn")]
        public RemoteUser createUser(string in0, string in1, string in2, string in3, string in4) {
            // The operation name and the order of the object array must match the remote
            // createUser signature, because RPC encoding binds arguments by position to in0
            // through in4. Swapping two of these strings still compiles but sends each value to
            // the wrong remote parameter. Invoke blocks until the reply arrives and raises a SOAP
            // fault as an exception instead of returning.
            object[] results = this.Invoke("createUser", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4});
            // Invoke puts the deserialized return value at index 0. The cast gives null when the
            // reply carries a null user, and throws InvalidCastException if that element has
            // another type.
            return ((RemoteUser)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincreateUser(string in0, string in1, string in2, string in3, string in4, System.AsyncCallback callback, object asyncState) {
            // Sends the same five positional arguments without blocking and returns at once.
            // callback runs when the reply is in, and asyncState comes back on the IAsyncResult so
            // overlapping requests can be told apart.
            return this.BeginInvoke("createUser", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteUser EndcreateUser(System.IAsyncResult asyncResult) {
            // EndInvoke waits if the request started by BegincreateUser is still running. A
            // transport error or SOAP fault is rethrown here, so a failure reaches the caller only
            // when this method is called.
            object[] results = this.EndInvoke(asyncResult);
            // Same index-0 unpacking and cast as the blocking createUser.
            return ((RemoteUser)(results[0]));
        }
        
        /// <remarks/>
        public void createUserAsync(string in0, string in1, string in2, string in3, string in4) {
            // Forwards with a null userState, so the completion event's UserState is null and
            // cannot tell overlapping createUserAsync calls apart. Use the other overload when
            // calls may overlap.
            this.createUserAsync(in0, in1, in2, in3, in4, null);
        }
        
        /// <remarks/>
        public void createUserAsync(string in0, string in1, string in2, string in3, string in4, object userState) {
            // The callback delegate is built on the first async call and kept in a field, so later
            // createUserAsync calls on this instance reuse the same delegate.
            if ((this.createUserOperationCompleted == null)) {
                this.createUserOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateUserOperationCompleted);
            }
            // InvokeAsync returns immediately. When the call ends, the base class passes an
            // InvokeCompletedEventArgs to the stored delegate, which routes it to
            // OncreateUserOperationCompleted. userState travels through as that argument's
            // UserState, and CancelAsync with the same object ends with Cancelled set.
            this.InvokeAsync("createUser", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4}, this.createUserOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the base class's completion data typed as object, which is why it is cast on
        /// the next lines.
        /// </summary>
        private void OncreateUserOperationCompleted(object arg) {
            // If nothing is subscribed to createUserCompleted, the outcome is dropped without
            // notice, including any Error.
            if ((this.createUserCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are passed on unchanged. This handler
                // never reads the user out of Results itself, so a failed or cancelled call still
                // raises the event, with Error or Cancelled set.
                this.createUserCompleted(this, new createUserCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getVersionsReturn")]
        public RemoteVersion[] getVersions(string in0, string in1) {
            // in0 then in1 go to the remote getVersions operation in that order, and the whole
            // list arrives in one reply.
            object[] results = this.Invoke("getVersions", new object[] {
                        in0,
                        in1});
            // The single return element is cast to a RemoteVersion array. A null element gives a
            // null array, so a null result and a zero-length array are distinct outcomes for
            // callers.
            return ((RemoteVersion[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetVersions(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            // Non-blocking form of getVersions. The returned IAsyncResult is what EndgetVersions
            // expects.
            return this.BeginInvoke("getVersions", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteVersion[] EndgetVersions(System.IAsyncResult asyncResult) {
            // Blocks if needed until the matching BegingetVersions request finishes, and rethrows
            // its failure here.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteVersion[])(results[0]));
        }
        
        /// <remarks/>
        public void getVersionsAsync(string in0, string in1) {
            // Null userState, so the completed event cannot be matched to this call by state.
            this.getVersionsAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void getVersionsAsync(string in0, string in1, object userState) {
            // Created lazily like the other callback fields, so an instance that never calls
            // getVersionsAsync never allocates this delegate.
            if ((this.getVersionsOperationCompleted == null)) {
                this.getVersionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetVersionsOperationCompleted);
            }
            // Completion is delivered to OngetVersionsOperationCompleted through the delegate
            // stored just above.
            this.InvokeAsync("getVersions", new object[] {
                        in0,
                        in1}, this.getVersionsOperationCompleted, userState);
        }
        
        private void OngetVersionsOperationCompleted(object arg) {
            if ((this.getVersionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the raw Results array instead of a typed RemoteVersion array, leaving
                // any unpacking to the event args object.
                this.getVersionsCompleted(this, new getVersionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getComponentsReturn")]
        public RemoteComponent[] getComponents(string in0, string in1) {
            // Same two-argument positional shape as getVersions, but under the getComponents
            // operation name, which is what selects the remote method.
            object[] results = this.Invoke("getComponents", new object[] {
                        in0,
                        in1});
            // Index 0 holds the component array. A null reply gives null here rather than an empty
            // array.
            return ((RemoteComponent[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetComponents(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            // Returns at once with an IAsyncResult that only EndgetComponents should consume.
            return this.BeginInvoke("getComponents", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteComponent[] EndgetComponents(System.IAsyncResult asyncResult) {
            // Rethrows any fault from the getComponents request started by BegingetComponents.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteComponent[])(results[0]));
        }
        
        /// <remarks/>
        public void getComponentsAsync(string in0, string in1) {
            this.getComponentsAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void getComponentsAsync(string in0, string in1, object userState) {
            // First async getComponents call on this instance creates the delegate, and later
            // calls reuse it.
            if ((this.getComponentsOperationCompleted == null)) {
                this.getComponentsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetComponentsOperationCompleted);
            }
            this.InvokeAsync("getComponents", new object[] {
                        in0,
                        in1}, this.getComponentsOperationCompleted, userState);
        }
        
        private void OngetComponentsOperationCompleted(object arg) {
            // No subscriber means the component list or error is discarded.
            if ((this.getComponentsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the completion data in getComponentsCompletedEventArgs without inspecting
                // the Results array.
                this.getComponentsCompleted(this, new getComponentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("updateGroupReturn")]
        public RemoteGroup updateGroup(string in0, RemoteGroup in1) {
            // in1 is a whole RemoteGroup object, serialized into the request with SOAP encoding
            // next to the in0 string.
            object[] results = this.Invoke("updateGroup", new object[] {
                        in0,
                        in1});
            // The group returned is the one deserialized from the reply, so server-side changes
            // show up there and not in the in1 instance passed in.
            return ((RemoteGroup)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateGroup(string in0, RemoteGroup in1, System.AsyncCallback callback, object asyncState) {
            // Non-blocking updateGroup. The same group object is serialized when the request is
            // sent.
            return this.BeginInvoke("updateGroup", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteGroup EndupdateGroup(System.IAsyncResult asyncResult) {
            // Waits for and unpacks the reply to BeginupdateGroup, rethrowing a SOAP fault if one
            // came back.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteGroup)(results[0]));
        }
        
        /// <remarks/>
        public void updateGroupAsync(string in0, RemoteGroup in1) {
            this.updateGroupAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void updateGroupAsync(string in0, RemoteGroup in1, object userState) {
            // Lazy creation of the updateGroup completion delegate, reused across calls on this
            // instance.
            if ((this.updateGroupOperationCompleted == null)) {
                this.updateGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateGroupOperationCompleted);
            }
            this.InvokeAsync("updateGroup", new object[] {
                        in0,
                        in1}, this.updateGroupOperationCompleted, userState);
        }
        
        private void OnupdateGroupOperationCompleted(object arg) {
            if ((this.updateGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises updateGroupCompleted with the unpacked-later Results array, or with Error
                // set if the call failed.
                this.updateGroupCompleted(this, new updateGroupCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        public void addUserToGroup(string in0, RemoteGroup in1, RemoteUser in2) {
            // Returns nothing, so the result array from Invoke is ignored. Success is signalled
            // only by Invoke returning without an exception.
            this.Invoke("addUserToGroup", new object[] {
                        in0,
                        in1,
                        in2});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginaddUserToGroup(string in0, RemoteGroup in1, RemoteUser in2, System.AsyncCallback callback, object asyncState) {
            // Three positional arguments: the in0 string, the group and the user, in the order the
            // remote operation binds them.
            return this.BeginInvoke("addUserToGroup", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndaddUserToGroup(System.IAsyncResult asyncResult) {
            // Still has to be called after BeginaddUserToGroup even though it returns nothing,
            // because this is where a failure is rethrown.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void addUserToGroupAsync(string in0, RemoteGroup in1, RemoteUser in2) {
            this.addUserToGroupAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void addUserToGroupAsync(string in0, RemoteGroup in1, RemoteUser in2, object userState) {
            // Delegate for addUserToGroupAsync, created once on first use.
            if ((this.addUserToGroupOperationCompleted == null)) {
                this.addUserToGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddUserToGroupOperationCompleted);
            }
            this.InvokeAsync("addUserToGroup", new object[] {
                        in0,
                        in1,
                        in2}, this.addUserToGroupOperationCompleted, userState);
        }
        
        private void OnaddUserToGroupOperationCompleted(object arg) {
            if ((this.addUserToGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // No return value exists here, so plain AsyncCompletedEventArgs is used and only
                // Error, Cancelled and UserState are passed on.
                this.addUserToGroupCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        public void removeUserFromGroup(string in0, RemoteGroup in1, RemoteUser in2) {
            // Same argument shape as addUserToGroup, under the removeUserFromGroup operation name.
            // Nothing is returned, so an exception is the only failure signal.
            this.Invoke("removeUserFromGroup", new object[] {
                        in0,
                        in1,
                        in2});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginremoveUserFromGroup(string in0, RemoteGroup in1, RemoteUser in2, System.AsyncCallback callback, object asyncState) {
            // Starts removeUserFromGroup without blocking, with the group and user serialized in
            // positions in1 and in2.
            return this.BeginInvoke("removeUserFromGroup", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndremoveUserFromGroup(System.IAsyncResult asyncResult) {
            // Call this to surface any error from the request, since there is no return value to
            // check.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void removeUserFromGroupAsync(string in0, RemoteGroup in1, RemoteUser in2) {
            this.removeUserFromGroupAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void removeUserFromGroupAsync(string in0, RemoteGroup in1, RemoteUser in2, object userState) {
            // Lazily creates the removeUserFromGroup completion delegate.
            if ((this.removeUserFromGroupOperationCompleted == null)) {
                this.removeUserFromGroupOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveUserFromGroupOperationCompleted);
            }
            this.InvokeAsync("removeUserFromGroup", new object[] {
                        in0,
                        in1,
                        in2}, this.removeUserFromGroupOperationCompleted, userState);
        }
        
        private void OnremoveUserFromGroupOperationCompleted(object arg) {
            if ((this.removeUserFromGroupCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Subscribers learn of success only through Error being null and Cancelled being
                // false, because there are no Results.
                this.removeUserFromGroupCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("createIssueReturn")]
        public RemoteIssue createIssue(string in0, RemoteIssue in1) {
            // in1 is the issue to create, serialized as a RemoteIssue object after the in0 string.
            object[] results = this.Invoke("createIssue", new object[] {
                        in0,
                        in1});
            // The returned RemoteIssue is a new object built from the reply, so values the server
            // fills in appear on it and not on in1.
            return ((RemoteIssue)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincreateIssue(string in0, RemoteIssue in1, System.AsyncCallback callback, object asyncState) {
            // Non-blocking createIssue. EndcreateIssue later yields the created issue.
            return this.BeginInvoke("createIssue", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteIssue EndcreateIssue(System.IAsyncResult asyncResult) {
            // Rethrows a fault from the create request. Otherwise it unpacks the issue the same
            // way as the blocking form.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssue)(results[0]));
        }
        
        /// <remarks/>
        public void createIssueAsync(string in0, RemoteIssue in1) {
            this.createIssueAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void createIssueAsync(string in0, RemoteIssue in1, object userState) {
            // First createIssueAsync call builds the delegate, and later calls reuse it.
            if ((this.createIssueOperationCompleted == null)) {
                this.createIssueOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateIssueOperationCompleted);
            }
            this.InvokeAsync("createIssue", new object[] {
                        in0,
                        in1}, this.createIssueOperationCompleted, userState);
        }
        
        private void OncreateIssueOperationCompleted(object arg) {
            if ((this.createIssueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands the raw completion data to createIssueCompletedEventArgs, so a failed
                // create still raises the event, with Error set.
                this.createIssueCompleted(this, new createIssueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("updateIssueReturn")]
        public RemoteIssue updateIssue(string in0, string in1, RemoteFieldValue[] in2) {
            // Unlike createIssue, the issue is named by the in1 string and the changes travel as
            // the in2 array of RemoteFieldValue. The whole array is one encoded argument in third
            // position.
            object[] results = this.Invoke("updateIssue", new object[] {
                        in0,
                        in1,
                        in2});
            // The reply is a full RemoteIssue, so callers get the issue as it stands after the
            // update in the same round trip.
            return ((RemoteIssue)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateIssue(string in0, string in1, RemoteFieldValue[] in2, System.AsyncCallback callback, object asyncState) {
            // Starts updateIssue without blocking. The field-value array is serialized as the
            // request is sent.
            return this.BeginInvoke("updateIssue", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteIssue EndupdateIssue(System.IAsyncResult asyncResult) {
            // Waits for the updateIssue reply and rethrows any fault from it.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssue)(results[0]));
        }
        
        /// <remarks/>
        public void updateIssueAsync(string in0, string in1, RemoteFieldValue[] in2) {
            this.updateIssueAsync(in0, in1, in2, null);
        }
        
        /// <remarks/>
        public void updateIssueAsync(string in0, string in1, RemoteFieldValue[] in2, object userState) {
            // Creates the updateIssue completion delegate once per instance.
            if ((this.updateIssueOperationCompleted == null)) {
                this.updateIssueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateIssueOperationCompleted);
            }
            this.InvokeAsync("updateIssue", new object[] {
                        in0,
                        in1,
                        in2}, this.updateIssueOperationCompleted, userState);
        }
        
        private void OnupdateIssueOperationCompleted(object arg) {
            if ((this.updateIssueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the updated-issue Results, error and cancellation state unchanged.
                this.updateIssueCompleted(this, new updateIssueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteIssue(string in0, string in1) {
            // Two strings and no return value. Completing without an exception is the only
            // evidence that the delete went through.
            this.Invoke("deleteIssue", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BegindeleteIssue(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            // Non-blocking deleteIssue. The IAsyncResult must go back to EnddeleteIssue.
            return this.BeginInvoke("deleteIssue", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EnddeleteIssue(System.IAsyncResult asyncResult) {
            // Has no return value, but it is the only place a failed delete started by
            // BegindeleteIssue is reported.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void deleteIssueAsync(string in0, string in1) {
            this.deleteIssueAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void deleteIssueAsync(string in0, string in1, object userState) {
            // Lazily creates the deleteIssue completion delegate.
            if ((this.deleteIssueOperationCompleted == null)) {
                this.deleteIssueOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteIssueOperationCompleted);
            }
            this.InvokeAsync("deleteIssue", new object[] {
                        in0,
                        in1}, this.deleteIssueOperationCompleted, userState);
        }
        
        private void OndeleteIssueOperationCompleted(object arg) {
            if ((this.deleteIssueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Uses plain AsyncCompletedEventArgs, since a delete yields no Results.
                this.deleteIssueCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAvailableActionsReturn")]
        public RemoteNamedObject[] getAvailableActions(string in0, string in1) {
            // Two positional strings in, and a RemoteNamedObject array out in one reply.
            object[] results = this.Invoke("getAvailableActions", new object[] {
                        in0,
                        in1});
            // A null element gives a null array here, which is a separate case from an empty list
            // of actions.
            return ((RemoteNamedObject[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetAvailableActions(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAvailableActions", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteNamedObject[] EndgetAvailableActions(System.IAsyncResult asyncResult) {
            // Unpacks the actions array from the BegingetAvailableActions request, or rethrows its
            // failure.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteNamedObject[])(results[0]));
        }
        
        /// <remarks/>
        public void getAvailableActionsAsync(string in0, string in1) {
            this.getAvailableActionsAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void getAvailableActionsAsync(string in0, string in1, object userState) {
            // First getAvailableActionsAsync call creates the delegate, and later calls reuse it.
            if ((this.getAvailableActionsOperationCompleted == null)) {
                this.getAvailableActionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAvailableActionsOperationCompleted);
            }
            this.InvokeAsync("getAvailableActions", new object[] {
                        in0,
                        in1}, this.getAvailableActionsOperationCompleted, userState);
        }
        
        private void OngetAvailableActionsOperationCompleted(object arg) {
            if ((this.getAvailableActionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the actions result in getAvailableActionsCompletedEventArgs without
                // reading Results here.
                this.getAvailableActionsCompleted(this, new getAvailableActionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getSubTaskIssueTypesReturn")]
        public RemoteIssueType[] getSubTaskIssueTypes(string in0) {
            // Takes only the in0 string. The one-element object array still has to match the
            // remote operation's single parameter.
            object[] results = this.Invoke("getSubTaskIssueTypes", new object[] {
                        in0});
            // Casts index 0 to a RemoteIssueType array. A null reply element gives null.
            return ((RemoteIssueType[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetSubTaskIssueTypes(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSubTaskIssueTypes", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteIssueType[] EndgetSubTaskIssueTypes(System.IAsyncResult asyncResult) {
            // Blocks if needed and rethrows a fault from the BegingetSubTaskIssueTypes request.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssueType[])(results[0]));
        }
        
        /// <remarks/>
        public void getSubTaskIssueTypesAsync(string in0) {
            this.getSubTaskIssueTypesAsync(in0, null);
        }
        
        /// <remarks/>
        public void getSubTaskIssueTypesAsync(string in0, object userState) {
            // Delegate for getSubTaskIssueTypesAsync, built once on first use.
            if ((this.getSubTaskIssueTypesOperationCompleted == null)) {
                this.getSubTaskIssueTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSubTaskIssueTypesOperationCompleted);
            }
            this.InvokeAsync("getSubTaskIssueTypes", new object[] {
                        in0}, this.getSubTaskIssueTypesOperationCompleted, userState);
        }
        
        private void OngetSubTaskIssueTypesOperationCompleted(object arg) {
            if ((this.getSubTaskIssueTypesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the completion data unchanged, including the untyped Results array.
                this.getSubTaskIssueTypesCompleted(this, new getSubTaskIssueTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getConfigurationReturn")]
        public RemoteConfiguration getConfiguration(string in0) {
            // Single-argument call. The reply is one RemoteConfiguration object rather than an
            // array.
            object[] results = this.Invoke("getConfiguration", new object[] {
                        in0});
            // The cast gives null if the reply's return element is null.
            return ((RemoteConfiguration)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetConfiguration(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getConfiguration", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteConfiguration EndgetConfiguration(System.IAsyncResult asyncResult) {
            // Waits for and unpacks the configuration from BegingetConfiguration, rethrowing any
            // fault.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteConfiguration)(results[0]));
        }
        
        /// <remarks/>
        public void getConfigurationAsync(string in0) {
            this.getConfigurationAsync(in0, null);
        }
        
        /// <remarks/>
        public void getConfigurationAsync(string in0, object userState) {
            // First getConfigurationAsync call creates the delegate that routes completion to
            // OngetConfigurationOperationCompleted.
            if ((this.getConfigurationOperationCompleted == null)) {
                this.getConfigurationOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetConfigurationOperationCompleted);
            }
            this.InvokeAsync("getConfiguration", new object[] {
                        in0}, this.getConfigurationOperationCompleted, userState);
        }
        
        private void OngetConfigurationOperationCompleted(object arg) {
            if ((this.getConfigurationCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises getConfigurationCompleted with the raw results, or with Error or
                // Cancelled set.
                this.getConfigurationCompleted(this, new getConfigurationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("createProjectReturn")]
        public RemoteProject createProject(string in0, string in1, string in2, string in3, string in4, string in5, RemotePermissionScheme in6, RemoteScheme in7, RemoteScheme in8) {
            // Nine positional arguments: six strings, then a RemotePermissionScheme, then two
            // RemoteScheme values. Because in7 and in8 share a type, swapping them compiles
            // cleanly but sends each scheme into the other's remote slot.
            object[] results = this.Invoke("createProject", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4,
                        in5,
                        in6,
                        in7,
                        in8});
            // The created project comes back as a new RemoteProject deserialized from the reply.
            return ((RemoteProject)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegincreateProject(string in0, string in1, string in2, string in3, string in4, string in5, RemotePermissionScheme in6, RemoteScheme in7, RemoteScheme in8, System.AsyncCallback callback, object asyncState) {
            // Same nine arguments in the same order, followed by callback and asyncState.
            return this.BeginInvoke("createProject", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4,
                        in5,
                        in6,
                        in7,
                        in8}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteProject EndcreateProject(System.IAsyncResult asyncResult) {
            // Rethrows a failure of the project creation started by BegincreateProject, or returns
            // the new project.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProject)(results[0]));
        }
        
        /// <remarks/>
        public void createProjectAsync(string in0, string in1, string in2, string in3, string in4, string in5, RemotePermissionScheme in6, RemoteScheme in7, RemoteScheme in8) {
            // Forwards all nine arguments with a null userState.
            this.createProjectAsync(in0, in1, in2, in3, in4, in5, in6, in7, in8, null);
        }
        
        /// <remarks/>
        public void createProjectAsync(string in0, string in1, string in2, string in3, string in4, string in5, RemotePermissionScheme in6, RemoteScheme in7, RemoteScheme in8, object userState) {
            // Lazily creates the createProject completion delegate.
            if ((this.createProjectOperationCompleted == null)) {
                this.createProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateProjectOperationCompleted);
            }
            this.InvokeAsync("createProject", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4,
                        in5,
                        in6,
                        in7,
                        in8}, this.createProjectOperationCompleted, userState);
        }
        
        private void OncreateProjectOperationCompleted(object arg) {
            if ((this.createProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the completion data so subscribers get the project, the error or the
                // cancellation.
                this.createProjectCompleted(this, new createProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("updateProjectReturn")]
        public RemoteProject updateProject(string in0, RemoteProject in1) {
            // in1 is the whole RemoteProject to send, serialized after the in0 string.
            object[] results = this.Invoke("updateProject", new object[] {
                        in0,
                        in1});
            // The returned project is deserialized from the reply, separate from the in1 instance
            // passed in.
            return ((RemoteProject)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginupdateProject(string in0, RemoteProject in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("updateProject", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteProject EndupdateProject(System.IAsyncResult asyncResult) {
            // Waits for and unpacks the BeginupdateProject reply, rethrowing any fault.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProject)(results[0]));
        }
        
        /// <remarks/>
        public void updateProjectAsync(string in0, RemoteProject in1) {
            this.updateProjectAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void updateProjectAsync(string in0, RemoteProject in1, object userState) {
            // First updateProjectAsync call creates the delegate, and later calls reuse it.
            if ((this.updateProjectOperationCompleted == null)) {
                this.updateProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateProjectOperationCompleted);
            }
            this.InvokeAsync("updateProject", new object[] {
                        in0,
                        in1}, this.updateProjectOperationCompleted, userState);
        }
        
        private void OnupdateProjectOperationCompleted(object arg) {
            if ((this.updateProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards Results, Error, Cancelled and UserState to
                // updateProjectCompletedEventArgs.
                this.updateProjectCompleted(this, new updateProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getProjectByKeyReturn")]
        public RemoteProject getProjectByKey(string in0, string in1) {
            // Two strings in and one RemoteProject out. in1 is passed second, in the position the
            // remote operation binds it.
            object[] results = this.Invoke("getProjectByKey", new object[] {
                        in0,
                        in1});
            // A null return element gives null here instead of an exception.
            return ((RemoteProject)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetProjectByKey(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getProjectByKey", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemoteProject EndgetProjectByKey(System.IAsyncResult asyncResult) {
            // Rethrows a fault from the BegingetProjectByKey request, or unpacks the project.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProject)(results[0]));
        }
        
        /// <remarks/>
        public void getProjectByKeyAsync(string in0, string in1) {
            this.getProjectByKeyAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void getProjectByKeyAsync(string in0, string in1, object userState) {
            // Delegate for getProjectByKeyAsync, created once per instance.
            if ((this.getProjectByKeyOperationCompleted == null)) {
                this.getProjectByKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetProjectByKeyOperationCompleted);
            }
            this.InvokeAsync("getProjectByKey", new object[] {
                        in0,
                        in1}, this.getProjectByKeyOperationCompleted, userState);
        }
        
        private void OngetProjectByKeyOperationCompleted(object arg) {
            if ((this.getProjectByKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the completion data without unpacking the project.
                this.getProjectByKeyCompleted(this, new getProjectByKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        public void removeAllRoleActorsByProject(string in0, RemoteProject in1) {
            // Sends a RemoteProject with no return value, so only an exception signals failure.
            this.Invoke("removeAllRoleActorsByProject", new object[] {
                        in0,
                        in1});
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginremoveAllRoleActorsByProject(string in0, RemoteProject in1, System.AsyncCallback callback, object asyncState) {
            // Non-blocking form. Failures appear only when EndremoveAllRoleActorsByProject is
            // called.
            return this.BeginInvoke("removeAllRoleActorsByProject", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }
        
        /// <remarks/>
        public void EndremoveAllRoleActorsByProject(System.IAsyncResult asyncResult) {
            // Returns nothing, but must be called to observe errors from the request.
            this.EndInvoke(asyncResult);
        }
        
        /// <remarks/>
        public void removeAllRoleActorsByProjectAsync(string in0, RemoteProject in1) {
            this.removeAllRoleActorsByProjectAsync(in0, in1, null);
        }
        
        /// <remarks/>
        public void removeAllRoleActorsByProjectAsync(string in0, RemoteProject in1, object userState) {
            // Lazily creates the removeAllRoleActorsByProject completion delegate.
            if ((this.removeAllRoleActorsByProjectOperationCompleted == null)) {
                this.removeAllRoleActorsByProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveAllRoleActorsByProjectOperationCompleted);
            }
            this.InvokeAsync("removeAllRoleActorsByProject", new object[] {
                        in0,
                        in1}, this.removeAllRoleActorsByProjectOperationCompleted, userState);
        }
        
        private void OnremoveAllRoleActorsByProjectOperationCompleted(object arg) {
            if ((this.removeAllRoleActorsByProjectCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // No Results exist for this void operation, so plain AsyncCompletedEventArgs
                // carries only the error, cancellation and state.
                this.removeAllRoleActorsByProjectCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://tracker-host.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getPrioritiesReturn")]
        public RemotePriority[] getPriorities(string in0) {
            // One string in, and a RemotePriority array out as the single return element.
            object[] results = this.Invoke("getPriorities", new object[] {
                        in0});
            // A null element gives a null array, distinct from an empty priority list.
            return ((RemotePriority[])(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BegingetPriorities(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPriorities", new object[] {
                        in0}, callback, asyncState);
        }
        
        /// <remarks/>
        public RemotePriority[] EndgetPriorities(System.IAsyncResult asyncResult) {
            // Blocks if needed and rethrows any fault from the BegingetPriorities request.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemotePriority[])(results[0]));
        }
        
        /// <remarks/>
        public void getPrioritiesAsync(string in0) {
            // Uses a null userState, so overlapping calls cannot be told apart in the completion
            // event.
            this.getPrioritiesAsync(in0, null);
        }
        
        /// <remarks/>
        public void getPrioritiesAsync(string in0, object userState) {
            // First getPrioritiesAsync call builds the delegate bound to
            // OngetPrioritiesOperationCompleted, and later calls reuse it.
            if ((this.getPrioritiesOperationCompleted == null)) {
                this.getPrioritiesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPrioritiesOperationCompleted);
            }
            // Returns immediately. The stored delegate receives the completion with userState
            // carried through.
            this.InvokeAsync("getPriorities", new object[] {
                        in0}, this.getPrioritiesOperationCompleted, userState);
        }
    }
}
