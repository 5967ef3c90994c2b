/*
 * Wraps a set of remote SOAP procedures as client methods, most in four forms: a blocking call, a
 * Begin/End pair, an event-based Async call and the private handler that completes it. The calling
 * forms pass the operation name and a positional argument array to the SoapHttpClientProtocol
 * base. The base sends the request in RPC style over HTTP and returns the decoded outputs as an
 * object array, and value-returning methods cast its first slot to their declared type. The Async
 * forms create one SendOrPostCallback per operation on first use, cache it in a field and hand it
 * to InvokeAsync. When a call finishes, that callback unpacks the InvokeCompletedEventArgs and
 * raises the operation's Completed event if it has a subscriber. Value-returning operations report
 * through their own event-args type built from the Results array, and void ones through plain
 * AsyncCompletedEventArgs.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using ComponentModel = System.ComponentModel;

namespace Velrevio.TFS.Jira
{
    public partial class JiraSoapServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        #region get extended services - getPriorities
        /// <summary>
        /// Completion handler for the getPriorities async call. InvokeAsync posts it to the
        /// synchronization context that was current when the call started, and it turns the base
        /// class's untyped argument into the getPrioritiesCompleted event.
        /// </summary>
        private void OngetPrioritiesOperationCompleted(object arg)
        {
            // With no subscriber the outcome is dropped, including any Error, and nothing is
            // thrown to the code that started the call.
            if ((this.getPrioritiesCompleted != null))
            {
                // The parameter is typed object because SendOrPostCallback takes object;
                // InvokeAsync supplies an InvokeCompletedEventArgs, so the cast holds for
                // callbacks started there.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Failures travel in invokeArgs.Error rather than being thrown, so subscribers
                // learn of a fault or cancellation only from Error and Cancelled.
                this.getPrioritiesCompleted(this, new getPrioritiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion get extended services - getPriorities

        #region get extended services - getResolutions


        /// <summary>
        /// RPC-style binding with an empty SOAPAction: the request wrapper is written in
        /// RequestNamespace and the response wrapper is matched in ResponseNamespace. The two
        /// differ here, and changing either changes which XML the serializer writes or accepts. The
        /// SoapElement name below is the element the return value is read from.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getResolutionsReturn")]
        public RemoteResolution[] getResolutions(string in0)
        {
            // Invoke finds this method's SOAP metadata by the name string and binds the array to
            // its parameters by position. The string must therefore stay equal to the method name,
            // and the array order must follow the parameter list. A SOAP fault from the server is
            // thrown here as a SoapException.
            object[] results = this.Invoke("getResolutions", new object[] {
                        in0});
            // Slot 0 holds the return value. The cast gives null when the response carries a null
            // array, and it throws InvalidCastException if the element was read as some other
            // type.
            return ((RemoteResolution[])(results[0]));
        }

        /// <summary>
        /// Begin half of the IAsyncResult pattern. It starts the same getResolutions request
        /// without blocking, runs callback when the request ends and hands asyncState back on the
        /// IAsyncResult.
        /// </summary>
        public System.IAsyncResult BegingetResolutions(string in0, System.AsyncCallback callback, object asyncState)
        {
            // Begin and Async forms reuse the attributes of the blocking getResolutions method
            // through this shared name string, so renaming that method without changing the string
            // breaks all three forms.
            return this.BeginInvoke("getResolutions", new object[] {
                        in0}, callback, asyncState);
        }

        /// <summary>
        /// Takes the IAsyncResult returned by BegingetResolutions. It waits if the request is still
        /// running and rethrows any failure raised during it.
        /// </summary>
        public RemoteResolution[] EndgetResolutions(System.IAsyncResult asyncResult)
        {
            // EndInvoke returns the same array shape as Invoke, so slot 0 again holds the
            // resolution array.
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteResolution[])(results[0]));
        }

        /// <summary>
        /// Overload that starts the event-based call with a null user state.
        /// </summary>
        public void getResolutionsAsync(string in0)
        {
            this.getResolutionsAsync(in0, null);
        }

        /// <summary>
        /// Event-based form: it returns at once and reports through getResolutionsCompleted.
        /// userState comes back in the event args and is the key CancelAsync uses to pick this
        /// call.
        /// </summary>
        public void getResolutionsAsync(string in0, object userState)
        {
            // The delegate is built on first use and cached in the field, so later calls reuse one
            // instance instead of allocating one per request.
            if ((this.getResolutionsOperationCompleted == null))
            {
                this.getResolutionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetResolutionsOperationCompleted);
            }
            // InvokeAsync captures the caller's synchronization context, and the cached callback,
            // and so the event, runs on that context when the response or an error arrives.
            this.InvokeAsync("getResolutions", new object[] {
                        in0}, this.getResolutionsOperationCompleted, userState);


        }

        /// <summary>
        /// Bridges the untyped callback from InvokeAsync to the getResolutionsCompleted event.
        /// </summary>
        private void OngetResolutionsOperationCompleted(object arg)
        {
            // The event is tested once, and without a handler the result is discarded.
            if ((this.getResolutionsCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands the whole Results array, plus Error, Cancelled and UserState, to
                // getResolutionsCompletedEventArgs, with this proxy as sender.
                this.getResolutionsCompleted(this, new getResolutionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion get extended services - getResolutions

        #region get extended services - getIssueTypes


        /// <summary>
        /// Same RPC binding as the other operations here; the array is read from the
        /// getIssueTypesReturn element.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getIssueTypesReturn")]
        public RemoteIssueType[] getIssueTypes(string in0)
        {
            // The single argument in0 fills slot 0, and the name string ties the call to this
            // method's attributes.
            object[] results = this.Invoke("getIssueTypes", new object[] {
                        in0});
            // Casts slot 0 to RemoteIssueType[]. A null in the response yields null rather than an
            // empty array, so callers that loop over the result need a null check.
            return ((RemoteIssueType[])(results[0]));
        }

        /// <summary>
        /// Non-blocking start of getIssueTypes. Pair the returned IAsyncResult with exactly one
        /// EndgetIssueTypes call.
        /// </summary>
        public System.IAsyncResult BegingetIssueTypes(string in0, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getIssueTypes", new object[] {
                        in0}, callback, asyncState);
        }

        /// <summary>
        /// Blocks until the request tied to asyncResult finishes, then applies the same slot-0 cast
        /// as the blocking form. Server faults come out of EndInvoke.
        /// </summary>
        public RemoteIssueType[] EndgetIssueTypes(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssueType[])(results[0]));
        }

        /// <summary>
        /// Starts the event-based getIssueTypes call without a user state.
        /// </summary>
        public void getIssueTypesAsync(string in0)
        {
            this.getIssueTypesAsync(in0, null);
        }

        /// <summary>
        /// The array arrives through getIssueTypesCompleted rather than as a return value, and
        /// userState is echoed back there.
        /// </summary>
        public void getIssueTypesAsync(string in0, object userState)
        {
            // The field stays null until the first async call sets it; after that the same
            // delegate serves every later getIssueTypesAsync call on this proxy.
            if ((this.getIssueTypesOperationCompleted == null))
            {
                this.getIssueTypesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetIssueTypesOperationCompleted);
            }
            // The base class posts the cached delegate once the request completes, fails or is
            // cancelled.
            this.InvokeAsync("getIssueTypes", new object[] {
                        in0}, this.getIssueTypesOperationCompleted, userState);


        }

        /// <summary>
        /// Turns InvokeCompletedEventArgs into the typed getIssueTypesCompletedEventArgs for
        /// subscribers.
        /// </summary>
        private void OngetIssueTypesOperationCompleted(object arg)
        {
            if ((this.getIssueTypesCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the event with this proxy as sender and the raw Results array inside the
                // typed args.
                this.getIssueTypesCompleted(this, new getIssueTypesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion get extended services - getIssueTypes

        #region get extended services - getStatuses


        /// <summary>
        /// Binding for getStatuses; the return value is read from the getStatusesReturn element.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getStatusesReturn")]
        public RemoteStatus[] getStatuses(string in0)
        {
            // The calling thread waits for the whole HTTP round trip, which is bounded by the
            // proxy's Timeout setting.
            object[] results = this.Invoke("getStatuses", new object[] {
                        in0});
            // Slot 0 is cast to RemoteStatus[], and a null response element gives null.
            return ((RemoteStatus[])(results[0]));
        }

        /// <summary>
        /// Begin form of getStatuses. Its callback runs on whatever thread completes the request,
        /// unlike the Async form's event, which is posted to the captured context.
        /// </summary>
        public System.IAsyncResult BegingetStatuses(string in0, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getStatuses", new object[] {
                        in0}, callback, asyncState);
        }

        /// <summary>
        /// Completes a BegingetStatuses call and returns its status array, rethrowing any fault.
        /// </summary>
        public RemoteStatus[] EndgetStatuses(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteStatus[])(results[0]));
        }

        /// <summary>
        /// Overload that starts the event-based call with a null user state.
        /// </summary>
        public void getStatusesAsync(string in0)
        {
            this.getStatusesAsync(in0, null);
        }

        /// <summary>
        /// Event-based start of getStatuses; completion is reported through getStatusesCompleted.
        /// </summary>
        public void getStatusesAsync(string in0, object userState)
        {
            // Lazily creates and caches the completion delegate for getStatuses.
            if ((this.getStatusesOperationCompleted == null))
            {
                this.getStatusesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetStatusesOperationCompleted);
            }
            // The argument array mirrors the one built by the blocking form.
            this.InvokeAsync("getStatuses", new object[] {
                        in0}, this.getStatusesOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for getStatuses.
        /// </summary>
        private void OngetStatusesOperationCompleted(object arg)
        {
            if ((this.getStatusesCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are wrapped in
                // getStatusesCompletedEventArgs.
                this.getStatusesCompleted(this, new getStatusesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion get extended services - getStatuses

        #region missing services - getIssueTypesForProject


        /// <summary>
        /// Two-parameter operation; in0 and in1 are serialized in declared order, and the array
        /// comes back in getIssueTypesForProjectReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getIssueTypesForProjectReturn")]
        public RemoteIssueType[] getIssueTypesForProject(string in0, string in1)
        {
            // Invoke binds by position, so in0 must come first and in1 second; swapping them would
            // send each value under the other parameter's element.
            object[] results = this.Invoke("getIssueTypesForProject", new object[] {
                        in0,
                        in1});
            // Same RemoteIssueType[] cast as getIssueTypes; only the operation and its arguments
            // differ.
            return ((RemoteIssueType[])(results[0]));
        }

        /// <summary>
        /// Begin form; the two strings come before the callback and state arguments.
        /// </summary>
        public System.IAsyncResult BegingetIssueTypesForProject(string in0, string in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getIssueTypesForProject", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <summary>
        /// Waits for and returns the result of a BegingetIssueTypesForProject call.
        /// </summary>
        public RemoteIssueType[] EndgetIssueTypesForProject(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssueType[])(results[0]));
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void getIssueTypesForProjectAsync(string in0, string in1)
        {
            this.getIssueTypesForProjectAsync(in0, in1, null);
        }

        /// <summary>
        /// Event-based start; the result is delivered through getIssueTypesForProjectCompleted.
        /// </summary>
        public void getIssueTypesForProjectAsync(string in0, string in1, object userState)
        {
            // First use creates the cached delegate, and later calls reuse it.
            if ((this.getIssueTypesForProjectOperationCompleted == null))
            {
                this.getIssueTypesForProjectOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetIssueTypesForProjectOperationCompleted);
            }
            // Passes both strings in the same order as the blocking form.
            this.InvokeAsync("getIssueTypesForProject", new object[] {
                        in0,
                        in1}, this.getIssueTypesForProjectOperationCompleted, userState);


        }

        /// <summary>
        /// Converts the base-class completion into getIssueTypesForProjectCompletedEventArgs.
        /// </summary>
        private void OngetIssueTypesForProjectOperationCompleted(object arg)
        {
            if ((this.getIssueTypesForProjectCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // With no subscriber this line is skipped and the result is lost.
                this.getIssueTypesForProjectCompleted(this, new getIssueTypesForProjectCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - getIssueTypesForProject

        #region missing services - getProjectRoles


        /// <summary>
        /// Fetches RemoteProjectRole[] from the getProjectRolesReturn element using the shared RPC
        /// binding.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getProjectRolesReturn")]
        public RemoteProjectRole[] getProjectRoles(string in0)
        {
            // The one argument in0 is sent as the only parameter of getProjectRoles.
            object[] results = this.Invoke("getProjectRoles", new object[] {
                        in0});
            // Slot 0 is cast to RemoteProjectRole[], so a nil response gives null.
            return ((RemoteProjectRole[])(results[0]));
        }

        /// <summary>
        /// Non-blocking start of getProjectRoles.
        /// </summary>
        public System.IAsyncResult BegingetProjectRoles(string in0, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getProjectRoles", new object[] {
                        in0}, callback, asyncState);
        }

        /// <summary>
        /// Ends the call and returns the role array; any SOAP fault is thrown here, not at Begin.
        /// </summary>
        public RemoteProjectRole[] EndgetProjectRoles(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProjectRole[])(results[0]));
        }

        /// <summary>
        /// Starts the event-based call without a user state.
        /// </summary>
        public void getProjectRolesAsync(string in0)
        {
            this.getProjectRolesAsync(in0, null);
        }

        /// <summary>
        /// Result delivery goes through getProjectRolesCompleted on the captured context.
        /// </summary>
        public void getProjectRolesAsync(string in0, object userState)
        {
            // Creates the cached completion delegate on the first async call.
            if ((this.getProjectRolesOperationCompleted == null))
            {
                this.getProjectRolesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetProjectRolesOperationCompleted);
            }
            // The request goes out with the cached delegate and the caller's userState.
            this.InvokeAsync("getProjectRoles", new object[] {
                        in0}, this.getProjectRolesOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for getProjectRoles.
        /// </summary>
        private void OngetProjectRolesOperationCompleted(object arg)
        {
            if ((this.getProjectRolesCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome in getProjectRolesCompletedEventArgs.
                this.getProjectRolesCompleted(this, new getProjectRolesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - getProjectRoles

        #region missing services - getProjectRole


        /// <summary>
        /// in1 is a long, written as an xsd:long element in the RPC body; the single role comes
        /// back in getProjectRoleReturn.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getProjectRoleReturn")]
        public RemoteProjectRole getProjectRole(string in0, long in1)
        {
            // in1 is boxed as it is placed in the object array.
            object[] results = this.Invoke("getProjectRole", new object[] {
                        in0,
                        in1});
            // The result is one role, not an array, and the cast gives null if the response
            // element is nil.
            return ((RemoteProjectRole)(results[0]));
        }

        /// <summary>
        /// Begin form carrying in0 and the long in1.
        /// </summary>
        public System.IAsyncResult BegingetProjectRole(string in0, long in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getProjectRole", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <summary>
        /// Returns the single role from a BegingetProjectRole call.
        /// </summary>
        public RemoteProjectRole EndgetProjectRole(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProjectRole)(results[0]));
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void getProjectRoleAsync(string in0, long in1)
        {
            this.getProjectRoleAsync(in0, in1, null);
        }

        /// <summary>
        /// Event-based start; completion is reported through getProjectRoleCompleted.
        /// </summary>
        public void getProjectRoleAsync(string in0, long in1, object userState)
        {
            // Lazy creation of the cached delegate.
            if ((this.getProjectRoleOperationCompleted == null))
            {
                this.getProjectRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetProjectRoleOperationCompleted);
            }
            // The same two-slot array as the blocking form.
            this.InvokeAsync("getProjectRole", new object[] {
                        in0,
                        in1}, this.getProjectRoleOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for getProjectRole.
        /// </summary>
        private void OngetProjectRoleOperationCompleted(object arg)
        {
            if ((this.getProjectRoleCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises getProjectRoleCompleted with the typed args.
                this.getProjectRoleCompleted(this, new getProjectRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - getProjectRole

        #region missing services - getProjectRoleActors


        /// <summary>
        /// Takes the complex types RemoteProjectRole and RemoteProject as arguments; with RPC
        /// binding the serializer writes them as SOAP-encoded structs.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getProjectRoleActorsReturn")]
        public RemoteProjectRoleActors getProjectRoleActors(string in0, RemoteProjectRole in1, RemoteProject in2)
        {
            // Three slots in declared order: in0, the role, then the project.
            object[] results = this.Invoke("getProjectRoleActors", new object[] {
                        in0,
                        in1,
                        in2});
            // The result is a single RemoteProjectRoleActors object read from
            // getProjectRoleActorsReturn.
            return ((RemoteProjectRoleActors)(results[0]));
        }

        /// <summary>
        /// Begin form taking the same three arguments before callback and state.
        /// </summary>
        public System.IAsyncResult BegingetProjectRoleActors(string in0, RemoteProjectRole in1, RemoteProject in2, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getProjectRoleActors", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        /// <summary>
        /// Completes the call and casts slot 0 to RemoteProjectRoleActors.
        /// </summary>
        public RemoteProjectRoleActors EndgetProjectRoleActors(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProjectRoleActors)(results[0]));
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void getProjectRoleActorsAsync(string in0, RemoteProjectRole in1, RemoteProject in2)
        {
            this.getProjectRoleActorsAsync(in0, in1, in2, null);
        }

        /// <summary>
        /// Event-based start; the actors object arrives through getProjectRoleActorsCompleted.
        /// </summary>
        public void getProjectRoleActorsAsync(string in0, RemoteProjectRole in1, RemoteProject in2, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.getProjectRoleActorsOperationCompleted == null))
            {
                this.getProjectRoleActorsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetProjectRoleActorsOperationCompleted);
            }
            // The argument array matches the blocking form slot for slot.
            this.InvokeAsync("getProjectRoleActors", new object[] {
                        in0,
                        in1,
                        in2}, this.getProjectRoleActorsOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for getProjectRoleActors.
        /// </summary>
        private void OngetProjectRoleActorsOperationCompleted(object arg)
        {
            if ((this.getProjectRoleActorsCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the result in getProjectRoleActorsCompletedEventArgs.
                this.getProjectRoleActorsCompleted(this, new getProjectRoleActorsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - getProjectRoleActors

        #region missing services - getDefaultRoleActors


        /// <summary>
        /// Takes only in0 and a role, with no project, and returns RemoteRoleActors, a different
        /// type from getProjectRoleActors.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getDefaultRoleActorsReturn")]
        public RemoteRoleActors getDefaultRoleActors(string in0, RemoteProjectRole in1)
        {
            // Two slots: in0 and the role object.
            object[] results = this.Invoke("getDefaultRoleActors", new object[] {
                        in0,
                        in1});
            // Slot 0 is cast to RemoteRoleActors; a response read as RemoteProjectRoleActors would
            // fail this cast.
            return ((RemoteRoleActors)(results[0]));
        }

        /// <summary>
        /// Begin form of getDefaultRoleActors.
        /// </summary>
        public System.IAsyncResult BegingetDefaultRoleActors(string in0, RemoteProjectRole in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("getDefaultRoleActors", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <summary>
        /// Completes the call and returns the RemoteRoleActors result.
        /// </summary>
        public RemoteRoleActors EndgetDefaultRoleActors(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteRoleActors)(results[0]));
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void getDefaultRoleActorsAsync(string in0, RemoteProjectRole in1)
        {
            this.getDefaultRoleActorsAsync(in0, in1, null);
        }

        /// <summary>
        /// Event-based start; completion goes through getDefaultRoleActorsCompleted.
        /// </summary>
        public void getDefaultRoleActorsAsync(string in0, RemoteProjectRole in1, object userState)
        {
            // Builds the cached delegate on first use.
            if ((this.getDefaultRoleActorsOperationCompleted == null))
            {
                this.getDefaultRoleActorsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetDefaultRoleActorsOperationCompleted);
            }
            // Same two-slot argument array as the blocking form.
            this.InvokeAsync("getDefaultRoleActors", new object[] {
                        in0,
                        in1}, this.getDefaultRoleActorsOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for getDefaultRoleActors.
        /// </summary>
        private void OngetDefaultRoleActorsOperationCompleted(object arg)
        {
            if ((this.getDefaultRoleActorsCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the event with getDefaultRoleActorsCompletedEventArgs.
                this.getDefaultRoleActorsCompleted(this, new getDefaultRoleActorsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - getDefaultRoleActors

        #region missing services - removeAllRoleActorsByNameAndType


        /// <summary>
        /// Void operation, so there is no SoapElement return attribute; success means Invoke
        /// returned without throwing.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        public void removeAllRoleActorsByNameAndType(string in0, string in1, string in2)
        {
            // The returned object array is not read because the operation declares no result.
            this.Invoke("removeAllRoleActorsByNameAndType", new object[] {
                        in0,
                        in1,
                        in2});
        }

        /// <summary>
        /// Begin form taking the three strings in0, in1 and in2.
        /// </summary>
        public System.IAsyncResult BeginremoveAllRoleActorsByNameAndType(string in0, string in1, string in2, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("removeAllRoleActorsByNameAndType", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        /// <summary>
        /// Still needed even though nothing is returned: it completes the call and surfaces any
        /// fault.
        /// </summary>
        public void EndremoveAllRoleActorsByNameAndType(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void removeAllRoleActorsByNameAndTypeAsync(string in0, string in1, string in2)
        {
            this.removeAllRoleActorsByNameAndTypeAsync(in0, in1, in2, null);
        }

        /// <summary>
        /// Event-based start; the only outcome reported is success, error or cancellation.
        /// </summary>
        public void removeAllRoleActorsByNameAndTypeAsync(string in0, string in1, string in2, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.removeAllRoleActorsByNameAndTypeOperationCompleted == null))
            {
                this.removeAllRoleActorsByNameAndTypeOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveAllRoleActorsByNameAndTypeOperationCompleted);
            }
            // The strings are sent in the same order as the blocking form.
            this.InvokeAsync("removeAllRoleActorsByNameAndType", new object[] {
                        in0,
                        in1,
                        in2}, this.removeAllRoleActorsByNameAndTypeOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for removeAllRoleActorsByNameAndType.
        /// </summary>
        private void OnremoveAllRoleActorsByNameAndTypeOperationCompleted(object arg)
        {
            if ((this.removeAllRoleActorsByNameAndTypeCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // With no result to carry, plain AsyncCompletedEventArgs is used and Results is
                // ignored.
                this.removeAllRoleActorsByNameAndTypeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - removeAllRoleActorsByNameAndType

        #region missing services - deleteProjectRole


        /// <summary>
        /// Void operation taking in0, a role and the bool in2.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteProjectRole(string in0, RemoteProjectRole in1, bool in2)
        {
            // in2 is boxed into the third slot and serialized as a boolean element.
            this.Invoke("deleteProjectRole", new object[] {
                        in0,
                        in1,
                        in2});
        }

        /// <summary>
        /// Begin form of deleteProjectRole.
        /// </summary>
        public System.IAsyncResult BegindeleteProjectRole(string in0, RemoteProjectRole in1, bool in2, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("deleteProjectRole", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        /// <summary>
        /// Ends the call; the only observable outcome is whether it throws.
        /// </summary>
        public void EnddeleteProjectRole(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void deleteProjectRoleAsync(string in0, RemoteProjectRole in1, bool in2)
        {
            this.deleteProjectRoleAsync(in0, in1, in2, null);
        }

        /// <summary>
        /// Event-based start; completion goes through deleteProjectRoleCompleted.
        /// </summary>
        public void deleteProjectRoleAsync(string in0, RemoteProjectRole in1, bool in2, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.deleteProjectRoleOperationCompleted == null))
            {
                this.deleteProjectRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteProjectRoleOperationCompleted);
            }
            // Same three-slot array as the blocking form.
            this.InvokeAsync("deleteProjectRole", new object[] {
                        in0,
                        in1,
                        in2}, this.deleteProjectRoleOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for deleteProjectRole.
        /// </summary>
        private void OndeleteProjectRoleOperationCompleted(object arg)
        {
            if ((this.deleteProjectRoleCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Reports Error, Cancelled and UserState only, since the operation returns
                // nothing.
                this.deleteProjectRoleCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - deleteProjectRole

        #region missing services - updateProjectRole


        /// <summary>
        /// Void operation sending in0 and the role object.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        public void updateProjectRole(string in0, RemoteProjectRole in1)
        {
            // Success is signalled only by the absence of an exception.
            this.Invoke("updateProjectRole", new object[] {
                        in0,
                        in1});
        }

        /// <summary>
        /// Begin form of updateProjectRole.
        /// </summary>
        public System.IAsyncResult BeginupdateProjectRole(string in0, RemoteProjectRole in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("updateProjectRole", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <summary>
        /// Completes the call and rethrows any fault.
        /// </summary>
        public void EndupdateProjectRole(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void updateProjectRoleAsync(string in0, RemoteProjectRole in1)
        {
            this.updateProjectRoleAsync(in0, in1, null);
        }

        /// <summary>
        /// Event-based start; completion goes through updateProjectRoleCompleted.
        /// </summary>
        public void updateProjectRoleAsync(string in0, RemoteProjectRole in1, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.updateProjectRoleOperationCompleted == null))
            {
                this.updateProjectRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnupdateProjectRoleOperationCompleted);
            }
            // Two-slot array in declared order.
            this.InvokeAsync("updateProjectRole", new object[] {
                        in0,
                        in1}, this.updateProjectRoleOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for updateProjectRole.
        /// </summary>
        private void OnupdateProjectRoleOperationCompleted(object arg)
        {
            if ((this.updateProjectRoleCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Plain AsyncCompletedEventArgs, because there is no result to pass on.
                this.updateProjectRoleCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - updateProjectRole

        #region get missing services - createProjectRole


        /// <summary>
        /// Sends a role object and returns a role from the createProjectRoleReturn element.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("createProjectRoleReturn")]
        public RemoteProjectRole createProjectRole(string in0, RemoteProjectRole in1)
        {
            // in1 is serialized into the request, and the proxy does not update it afterwards.
            object[] results = this.Invoke("createProjectRole", new object[] {
                        in0,
                        in1});
            // The returned role is a new instance built from the response, separate from in1, so
            // read any values the server filled in from this return value.
            return ((RemoteProjectRole)(results[0]));
        }

        /// <summary>
        /// Begin form of createProjectRole.
        /// </summary>
        public System.IAsyncResult BegincreateProjectRole(string in0, RemoteProjectRole in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("createProjectRole", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <summary>
        /// Returns the role deserialized from the response of a BegincreateProjectRole call.
        /// </summary>
        public RemoteProjectRole EndcreateProjectRole(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteProjectRole)(results[0]));
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void createProjectRoleAsync(string in0, RemoteProjectRole in1)
        {
            this.createProjectRoleAsync(in0, in1, null);
        }

        /// <summary>
        /// Event-based start; the created role arrives through createProjectRoleCompleted.
        /// </summary>
        public void createProjectRoleAsync(string in0, RemoteProjectRole in1, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.createProjectRoleOperationCompleted == null))
            {
                this.createProjectRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateProjectRoleOperationCompleted);
            }
            // Same two-slot array as the blocking form.
            this.InvokeAsync("createProjectRole", new object[] {
                        in0,
                        in1}, this.createProjectRoleOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for createProjectRole.
        /// </summary>
        private void OncreateProjectRoleOperationCompleted(object arg)
        {
            if ((this.createProjectRoleCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the result in createProjectRoleCompletedEventArgs.
                this.createProjectRoleCompleted(this, new createProjectRoleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion get missing services - createProjectRole

        #region get missing services - isProjectRoleNameUnique


        /// <summary>
        /// Returns a bool read from the isProjectRoleNameUniqueReturn element.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("isProjectRoleNameUniqueReturn")]
        public bool isProjectRoleNameUnique(string in0, string in1)
        {
            // Sends in0 and in1 in declared order.
            object[] results = this.Invoke("isProjectRoleNameUnique", new object[] {
                        in0,
                        in1});
            // The cast unboxes slot 0, so a null there throws NullReferenceException instead of
            // giving false.
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Begin form of isProjectRoleNameUnique.
        /// </summary>
        public System.IAsyncResult BeginisProjectRoleNameUnique(string in0, string in1, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("isProjectRoleNameUnique", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <summary>
        /// Completes the call and unboxes the bool result, with the same null rule as the blocking
        /// form.
        /// </summary>
        public bool EndisProjectRoleNameUnique(System.IAsyncResult asyncResult)
        {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void isProjectRoleNameUniqueAsync(string in0, string in1)
        {
            this.isProjectRoleNameUniqueAsync(in0, in1, null);
        }

        /// <summary>
        /// Event-based start; the answer arrives through isProjectRoleNameUniqueCompleted.
        /// </summary>
        public void isProjectRoleNameUniqueAsync(string in0, string in1, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.isProjectRoleNameUniqueOperationCompleted == null))
            {
                this.isProjectRoleNameUniqueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnisProjectRoleNameUniqueOperationCompleted);
            }
            // Same two-slot array as the blocking form.
            this.InvokeAsync("isProjectRoleNameUnique", new object[] {
                        in0,
                        in1}, this.isProjectRoleNameUniqueOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for isProjectRoleNameUnique.
        /// </summary>
        private void OnisProjectRoleNameUniqueOperationCompleted(object arg)
        {
            if ((this.isProjectRoleNameUniqueCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome in isProjectRoleNameUniqueCompletedEventArgs.
                this.isProjectRoleNameUniqueCompleted(this, new isProjectRoleNameUniqueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion get missing services - isProjectRoleNameUnique

        #region missing services - addActorsToProjectRole


        /// <summary>
        /// Five-parameter void operation; in1 is a string array, sent as an encoded array,
        /// alongside a role and a project.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        public void addActorsToProjectRole(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4)
        {
            // The five slots follow the declared order in0 to in4, and Invoke binds them by
            // position.
            this.Invoke("addActorsToProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4});
        }

        /// <summary>
        /// Begin form carrying all five arguments ahead of the callback and state.
        /// </summary>
        public System.IAsyncResult BeginaddActorsToProjectRole(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("addActorsToProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4}, callback, asyncState);
        }

        /// <summary>
        /// Completes the call and surfaces any fault.
        /// </summary>
        public void EndaddActorsToProjectRole(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void addActorsToProjectRoleAsync(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4)
        {
            this.addActorsToProjectRoleAsync(in0, in1, in2, in3, in4, null);
        }

        /// <summary>
        /// Event-based start; completion goes through addActorsToProjectRoleCompleted.
        /// </summary>
        public void addActorsToProjectRoleAsync(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.addActorsToProjectRoleOperationCompleted == null))
            {
                this.addActorsToProjectRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddActorsToProjectRoleOperationCompleted);
            }
            // Same five-slot array as the blocking form.
            this.InvokeAsync("addActorsToProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4}, this.addActorsToProjectRoleOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for addActorsToProjectRole.
        /// </summary>
        private void OnaddActorsToProjectRoleOperationCompleted(object arg)
        {
            if ((this.addActorsToProjectRoleCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Reports only Error, Cancelled and UserState.
                this.addActorsToProjectRoleCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - addActorsToProjectRole

        #region missing services - removeActorsFromProjectRole


        /// <summary>
        /// Same five-parameter shape as addActorsToProjectRole, so the name string alone decides
        /// which server operation runs.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        public void removeActorsFromProjectRole(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4)
        {
            // A wrong name string here would send a valid-looking request to the other operation.
            this.Invoke("removeActorsFromProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4});
        }

        /// <summary>
        /// Begin form of removeActorsFromProjectRole.
        /// </summary>
        public System.IAsyncResult BeginremoveActorsFromProjectRole(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("removeActorsFromProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4}, callback, asyncState);
        }

        /// <summary>
        /// Completes the call and rethrows any fault.
        /// </summary>
        public void EndremoveActorsFromProjectRole(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Starts the event-based call with a null user state.
        /// </summary>
        public void removeActorsFromProjectRoleAsync(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4)
        {
            this.removeActorsFromProjectRoleAsync(in0, in1, in2, in3, in4, null);
        }

        /// <summary>
        /// Event-based start; completion goes through removeActorsFromProjectRoleCompleted.
        /// </summary>
        public void removeActorsFromProjectRoleAsync(string in0, string[] in1, RemoteProjectRole in2, RemoteProject in3, string in4, object userState)
        {
            // Creates the cached delegate on first use.
            if ((this.removeActorsFromProjectRoleOperationCompleted == null))
            {
                this.removeActorsFromProjectRoleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnremoveActorsFromProjectRoleOperationCompleted);
            }
            // Same five-slot array as the blocking form.
            this.InvokeAsync("removeActorsFromProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3,
                        in4}, this.removeActorsFromProjectRoleOperationCompleted, userState);


        }

        /// <summary>
        /// Completion bridge for removeActorsFromProjectRole.
        /// </summary>
        private void OnremoveActorsFromProjectRoleOperationCompleted(object arg)
        {
            if ((this.removeActorsFromProjectRoleCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Plain AsyncCompletedEventArgs, because the operation returns nothing.
                this.removeActorsFromProjectRoleCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        #endregion missing services - removeActorsFromProjectRole

        #region missing services - addDefaultActorsToProjectRole


        /// <summary>
        /// Four-parameter void operation; like addActorsToProjectRole it takes an array and a role,
        /// but it takes no project argument.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace = "http://soap.rpc.jira.atlassian.com", ResponseNamespace = "http://tracker.example:8080/rpc/soap/jirasoapservice-v2")]
        public void addDefaultActorsToProjectRole(string in0, string[] in1, RemoteProjectRole in2, string in3)
        {
            // Four slots in declared order: in0, the string array, the role, then in3.
            this.Invoke("addDefaultActorsToProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
        }

        /// <summary>
        /// Begin form of addDefaultActorsToProjectRole.
        /// </summary>
        public System.IAsyncResult BeginaddDefaultActorsToProjectRole(string in0, string[] in1, RemoteProjectRole in2, string in3, System.AsyncCallback callback, object asyncState)
        {
            return this.BeginInvoke("addDefaultActorsToProjectRole", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }

        /// <summary>
        /// Completes the call; a server fault is thrown here.
        /// </summary>
        public void EndaddDefaultActorsToProjectRole(System.IAsyncResult asyncResult)
        {
            this.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Forwards to the overload with a trailing user state, passing null.
        /// </summary>
        public void addDefaultActorsToProjectRoleAsync(string in0, string[] in1, RemoteProjectRole in2, string in3)
        {
            this.addDefaultActorsToProjectRoleAsync(in0, in1, in2, in3, null);
        }
        #endregion missing services - addDefaultActorsToProjectRole
    }
}
