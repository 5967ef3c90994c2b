#pragma warning disable 1591

namespace Velrevio.TFS.Jira {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="jirasoapservice-v2SoapBinding", Namespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RemoteRoleActor))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RemoteFieldValue))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RemoteCustomFieldValue))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(RemotePermissionMapping))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AbstractRemoteEntity))]
    public partial class JiraSoapServiceService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private void OngetProjectWithSchemesByIdOperationCompleted(object arg) {
            if ((this.getProjectWithSchemesByIdCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getProjectWithSchemesByIdCompleted(this, new getProjectWithSchemesByIdCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getSecurityLevelsReturn")]
        public RemoteSecurityLevel[] getSecurityLevels(string in0, string in1) {
            object[] results = this.Invoke("getSecurityLevels", new object[] {
                        in0,
                        in1});
            return ((RemoteSecurityLevel[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetSecurityLevels(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getSecurityLevels", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <remarks/>
        public RemoteSecurityLevel[] EndgetSecurityLevels(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteSecurityLevel[])(results[0]));
        }

        /// <remarks/>
        public void getSecurityLevelsAsync(string in0, string in1) {
            this.getSecurityLevelsAsync(in0, in1, null);
        }

        /// <remarks/>
        public void getSecurityLevelsAsync(string in0, string in1, object userState) {
            if ((this.getSecurityLevelsOperationCompleted == null)) {
                this.getSecurityLevelsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetSecurityLevelsOperationCompleted);
            }
            this.InvokeAsync("getSecurityLevels", new object[] {
                        in0,
                        in1}, this.getSecurityLevelsOperationCompleted, userState);
        }

        private void OngetSecurityLevelsOperationCompleted(object arg) {
            if ((this.getSecurityLevelsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getSecurityLevelsCompleted(this, new getSecurityLevelsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getProjectAvatarsReturn")]
        public RemoteAvatar[] getProjectAvatars(string in0, string in1, bool in2) {
            object[] results = this.Invoke("getProjectAvatars", new object[] {
                        in0,
                        in1,
                        in2});
            return ((RemoteAvatar[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetProjectAvatars(string in0, string in1, bool in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getProjectAvatars", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        /// <remarks/>
        public RemoteAvatar[] EndgetProjectAvatars(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteAvatar[])(results[0]));
        }

        /// <remarks/>
        public void getProjectAvatarsAsync(string in0, string in1, bool in2) {
            this.getProjectAvatarsAsync(in0, in1, in2, null);
        }

        /// <remarks/>
        public void getProjectAvatarsAsync(string in0, string in1, bool in2, object userState) {
            if ((this.getProjectAvatarsOperationCompleted == null)) {
                this.getProjectAvatarsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetProjectAvatarsOperationCompleted);
            }
            this.InvokeAsync("getProjectAvatars", new object[] {
                        in0,
                        in1,
                        in2}, this.getProjectAvatarsOperationCompleted, userState);
        }

        private void OngetProjectAvatarsOperationCompleted(object arg) {
            if ((this.getProjectAvatarsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getProjectAvatarsCompleted(this, new getProjectAvatarsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void setProjectAvatar(string in0, string in1, long in2) {
            this.Invoke("setProjectAvatar", new object[] {
                        in0,
                        in1,
                        in2});
        }

        /// <remarks/>
        public System.IAsyncResult BeginsetProjectAvatar(string in0, string in1, long in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("setProjectAvatar", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        /// <remarks/>
        public void EndsetProjectAvatar(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void setProjectAvatarAsync(string in0, string in1, long in2) {
            this.setProjectAvatarAsync(in0, in1, in2, null);
        }

        /// <remarks/>
        public void setProjectAvatarAsync(string in0, string in1, long in2, object userState) {
            if ((this.setProjectAvatarOperationCompleted == null)) {
                this.setProjectAvatarOperationCompleted = new System.Threading.SendOrPostCallback(this.OnsetProjectAvatarOperationCompleted);
            }
            this.InvokeAsync("setProjectAvatar", new object[] {
                        in0,
                        in1,
                        in2}, this.setProjectAvatarOperationCompleted, userState);
        }

        private void OnsetProjectAvatarOperationCompleted(object arg) {
            if ((this.setProjectAvatarCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.setProjectAvatarCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getProjectAvatarReturn")]
        public RemoteAvatar getProjectAvatar(string in0, string in1) {
            object[] results = this.Invoke("getProjectAvatar", new object[] {
                        in0,
                        in1});
            return ((RemoteAvatar)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetProjectAvatar(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getProjectAvatar", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <remarks/>
        public RemoteAvatar EndgetProjectAvatar(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteAvatar)(results[0]));
        }

        /// <remarks/>
        public void getProjectAvatarAsync(string in0, string in1) {
            this.getProjectAvatarAsync(in0, in1, null);
        }

        /// <remarks/>
        public void getProjectAvatarAsync(string in0, string in1, object userState) {
            if ((this.getProjectAvatarOperationCompleted == null)) {
                this.getProjectAvatarOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetProjectAvatarOperationCompleted);
            }
            this.InvokeAsync("getProjectAvatar", new object[] {
                        in0,
                        in1}, this.getProjectAvatarOperationCompleted, userState);
        }

        private void OngetProjectAvatarOperationCompleted(object arg) {
            if ((this.getProjectAvatarCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getProjectAvatarCompleted(this, new getProjectAvatarCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deleteProjectAvatar(string in0, long in1) {
            this.Invoke("deleteProjectAvatar", new object[] {
                        in0,
                        in1});
        }

        /// <remarks/>
        public System.IAsyncResult BegindeleteProjectAvatar(string in0, long in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deleteProjectAvatar", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <remarks/>
        public void EnddeleteProjectAvatar(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void deleteProjectAvatarAsync(string in0, long in1) {
            this.deleteProjectAvatarAsync(in0, in1, null);
        }

        /// <remarks/>
        public void deleteProjectAvatarAsync(string in0, long in1, object userState) {
            if ((this.deleteProjectAvatarOperationCompleted == null)) {
                this.deleteProjectAvatarOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeleteProjectAvatarOperationCompleted);
            }
            this.InvokeAsync("deleteProjectAvatar", new object[] {
                        in0,
                        in1}, this.deleteProjectAvatarOperationCompleted, userState);
        }

        private void OndeleteProjectAvatarOperationCompleted(object arg) {
            if ((this.deleteProjectAvatarCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deleteProjectAvatarCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getNotificationSchemesReturn")]
        public RemoteScheme[] getNotificationSchemes(string in0) {
            object[] results = this.Invoke("getNotificationSchemes", new object[] {
                        in0});
            return ((RemoteScheme[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetNotificationSchemes(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getNotificationSchemes", new object[] {
                        in0}, callback, asyncState);
        }

        /// <remarks/>
        public RemoteScheme[] EndgetNotificationSchemes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteScheme[])(results[0]));
        }

        /// <remarks/>
        public void getNotificationSchemesAsync(string in0) {
            this.getNotificationSchemesAsync(in0, null);
        }

        /// <remarks/>
        public void getNotificationSchemesAsync(string in0, object userState) {
            if ((this.getNotificationSchemesOperationCompleted == null)) {
                this.getNotificationSchemesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetNotificationSchemesOperationCompleted);
            }
            this.InvokeAsync("getNotificationSchemes", new object[] {
                        in0}, this.getNotificationSchemesOperationCompleted, userState);
        }

        private void OngetNotificationSchemesOperationCompleted(object arg) {
            if ((this.getNotificationSchemesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getNotificationSchemesCompleted(this, new getNotificationSchemesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getPermissionSchemesReturn")]
        public RemotePermissionScheme[] getPermissionSchemes(string in0) {
            object[] results = this.Invoke("getPermissionSchemes", new object[] {
                        in0});
            return ((RemotePermissionScheme[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetPermissionSchemes(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getPermissionSchemes", new object[] {
                        in0}, callback, asyncState);
        }

        /// <remarks/>
        public RemotePermissionScheme[] EndgetPermissionSchemes(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemotePermissionScheme[])(results[0]));
        }

        /// <remarks/>
        public void getPermissionSchemesAsync(string in0) {
            this.getPermissionSchemesAsync(in0, null);
        }

        /// <remarks/>
        public void getPermissionSchemesAsync(string in0, object userState) {
            if ((this.getPermissionSchemesOperationCompleted == null)) {
                this.getPermissionSchemesOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetPermissionSchemesOperationCompleted);
            }
            this.InvokeAsync("getPermissionSchemes", new object[] {
                        in0}, this.getPermissionSchemesOperationCompleted, userState);
        }

        private void OngetPermissionSchemesOperationCompleted(object arg) {
            if ((this.getPermissionSchemesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getPermissionSchemesCompleted(this, new getPermissionSchemesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAllPermissionsReturn")]
        public RemotePermission[] getAllPermissions(string in0) {
            object[] results = this.Invoke("getAllPermissions", new object[] {
                        in0});
            return ((RemotePermission[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetAllPermissions(string in0, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAllPermissions", new object[] {
                        in0}, callback, asyncState);
        }

        /// <remarks/>
        public RemotePermission[] EndgetAllPermissions(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemotePermission[])(results[0]));
        }

        /// <remarks/>
        public void getAllPermissionsAsync(string in0) {
            this.getAllPermissionsAsync(in0, null);
        }

        /// <remarks/>
        public void getAllPermissionsAsync(string in0, object userState) {
            if ((this.getAllPermissionsOperationCompleted == null)) {
                this.getAllPermissionsOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAllPermissionsOperationCompleted);
            }
            this.InvokeAsync("getAllPermissions", new object[] {
                        in0}, this.getAllPermissionsOperationCompleted, userState);
        }

        private void OngetAllPermissionsOperationCompleted(object arg) {
            if ((this.getAllPermissionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAllPermissionsCompleted(this, new getAllPermissionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("createPermissionSchemeReturn")]
        public RemotePermissionScheme createPermissionScheme(string in0, string in1, string in2) {
            object[] results = this.Invoke("createPermissionScheme", new object[] {
                        in0,
                        in1,
                        in2});
            return ((RemotePermissionScheme)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegincreatePermissionScheme(string in0, string in1, string in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createPermissionScheme", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        /// <remarks/>
        public RemotePermissionScheme EndcreatePermissionScheme(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemotePermissionScheme)(results[0]));
        }

        /// <remarks/>
        public void createPermissionSchemeAsync(string in0, string in1, string in2) {
            this.createPermissionSchemeAsync(in0, in1, in2, null);
        }

        /// <remarks/>
        public void createPermissionSchemeAsync(string in0, string in1, string in2, object userState) {
            if ((this.createPermissionSchemeOperationCompleted == null)) {
                this.createPermissionSchemeOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreatePermissionSchemeOperationCompleted);
            }
            this.InvokeAsync("createPermissionScheme", new object[] {
                        in0,
                        in1,
                        in2}, this.createPermissionSchemeOperationCompleted, userState);
        }

        private void OncreatePermissionSchemeOperationCompleted(object arg) {
            if ((this.createPermissionSchemeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createPermissionSchemeCompleted(this, new createPermissionSchemeCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addPermissionToReturn")]
        public RemotePermissionScheme addPermissionTo(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3) {
            object[] results = this.Invoke("addPermissionTo", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            return ((RemotePermissionScheme)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginaddPermissionTo(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addPermissionTo", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }

        /// <remarks/>
        public RemotePermissionScheme EndaddPermissionTo(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemotePermissionScheme)(results[0]));
        }

        /// <remarks/>
        public void addPermissionToAsync(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3) {
            this.addPermissionToAsync(in0, in1, in2, in3, null);
        }

        /// <remarks/>
        public void addPermissionToAsync(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3, object userState) {
            if ((this.addPermissionToOperationCompleted == null)) {
                this.addPermissionToOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddPermissionToOperationCompleted);
            }
            this.InvokeAsync("addPermissionTo", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.addPermissionToOperationCompleted, userState);
        }

        private void OnaddPermissionToOperationCompleted(object arg) {
            if ((this.addPermissionToCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addPermissionToCompleted(this, new addPermissionToCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("deletePermissionFromReturn")]
        public RemotePermissionScheme deletePermissionFrom(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3) {
            object[] results = this.Invoke("deletePermissionFrom", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            return ((RemotePermissionScheme)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegindeletePermissionFrom(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deletePermissionFrom", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }

        /// <remarks/>
        public RemotePermissionScheme EnddeletePermissionFrom(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemotePermissionScheme)(results[0]));
        }

        /// <remarks/>
        public void deletePermissionFromAsync(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3) {
            this.deletePermissionFromAsync(in0, in1, in2, in3, null);
        }

        /// <remarks/>
        public void deletePermissionFromAsync(string in0, RemotePermissionScheme in1, RemotePermission in2, RemoteEntity in3, object userState) {
            if ((this.deletePermissionFromOperationCompleted == null)) {
                this.deletePermissionFromOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeletePermissionFromOperationCompleted);
            }
            this.InvokeAsync("deletePermissionFrom", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.deletePermissionFromOperationCompleted, userState);
        }

        private void OndeletePermissionFromOperationCompleted(object arg) {
            if ((this.deletePermissionFromCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deletePermissionFromCompleted(this, new deletePermissionFromCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        public void deletePermissionScheme(string in0, string in1) {
            this.Invoke("deletePermissionScheme", new object[] {
                        in0,
                        in1});
        }

        /// <remarks/>
        public System.IAsyncResult BegindeletePermissionScheme(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("deletePermissionScheme", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <remarks/>
        public void EnddeletePermissionScheme(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }

        /// <remarks/>
        public void deletePermissionSchemeAsync(string in0, string in1) {
            this.deletePermissionSchemeAsync(in0, in1, null);
        }

        /// <remarks/>
        public void deletePermissionSchemeAsync(string in0, string in1, object userState) {
            if ((this.deletePermissionSchemeOperationCompleted == null)) {
                this.deletePermissionSchemeOperationCompleted = new System.Threading.SendOrPostCallback(this.OndeletePermissionSchemeOperationCompleted);
            }
            this.InvokeAsync("deletePermissionScheme", new object[] {
                        in0,
                        in1}, this.deletePermissionSchemeOperationCompleted, userState);
        }

        private void OndeletePermissionSchemeOperationCompleted(object arg) {
            if ((this.deletePermissionSchemeCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.deletePermissionSchemeCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("createIssueWithSecurityLevelReturn")]
        public RemoteIssue createIssueWithSecurityLevel(string in0, RemoteIssue in1, long in2) {
            object[] results = this.Invoke("createIssueWithSecurityLevel", new object[] {
                        in0,
                        in1,
                        in2});
            return ((RemoteIssue)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegincreateIssueWithSecurityLevel(string in0, RemoteIssue in1, long in2, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("createIssueWithSecurityLevel", new object[] {
                        in0,
                        in1,
                        in2}, callback, asyncState);
        }

        /// <remarks/>
        public RemoteIssue EndcreateIssueWithSecurityLevel(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteIssue)(results[0]));
        }

        /// <remarks/>
        public void createIssueWithSecurityLevelAsync(string in0, RemoteIssue in1, long in2) {
            this.createIssueWithSecurityLevelAsync(in0, in1, in2, null);
        }

        /// <remarks/>
        public void createIssueWithSecurityLevelAsync(string in0, RemoteIssue in1, long in2, object userState) {
            if ((this.createIssueWithSecurityLevelOperationCompleted == null)) {
                this.createIssueWithSecurityLevelOperationCompleted = new System.Threading.SendOrPostCallback(this.OncreateIssueWithSecurityLevelOperationCompleted);
            }
            this.InvokeAsync("createIssueWithSecurityLevel", new object[] {
                        in0,
                        in1,
                        in2}, this.createIssueWithSecurityLevelOperationCompleted, userState);
        }

        private void OncreateIssueWithSecurityLevelOperationCompleted(object arg) {
            if ((this.createIssueWithSecurityLevelCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.createIssueWithSecurityLevelCompleted(this, new createIssueWithSecurityLevelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("addAttachmentsToIssueReturn")]
        public bool addAttachmentsToIssue(string in0, string in1, string[] in2, sbyte[] in3) {
            object[] results = this.Invoke("addAttachmentsToIssue", new object[] {
                        in0,
                        in1,
                        in2,
                        in3});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginaddAttachmentsToIssue(string in0, string in1, string[] in2, sbyte[] in3, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("addAttachmentsToIssue", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, callback, asyncState);
        }

        /// <remarks/>
        public bool EndaddAttachmentsToIssue(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public void addAttachmentsToIssueAsync(string in0, string in1, string[] in2, sbyte[] in3) {
            this.addAttachmentsToIssueAsync(in0, in1, in2, in3, null);
        }

        /// <remarks/>
        public void addAttachmentsToIssueAsync(string in0, string in1, string[] in2, sbyte[] in3, object userState) {
            if ((this.addAttachmentsToIssueOperationCompleted == null)) {
                this.addAttachmentsToIssueOperationCompleted = new System.Threading.SendOrPostCallback(this.OnaddAttachmentsToIssueOperationCompleted);
            }
            this.InvokeAsync("addAttachmentsToIssue", new object[] {
                        in0,
                        in1,
                        in2,
                        in3}, this.addAttachmentsToIssueOperationCompleted, userState);
        }

        private void OnaddAttachmentsToIssueOperationCompleted(object arg) {
            if ((this.addAttachmentsToIssueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.addAttachmentsToIssueCompleted(this, new addAttachmentsToIssueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("getAttachmentsFromIssueReturn")]
        public RemoteAttachment[] getAttachmentsFromIssue(string in0, string in1) {
            object[] results = this.Invoke("getAttachmentsFromIssue", new object[] {
                        in0,
                        in1});
            return ((RemoteAttachment[])(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BegingetAttachmentsFromIssue(string in0, string in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("getAttachmentsFromIssue", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <remarks/>
        public RemoteAttachment[] EndgetAttachmentsFromIssue(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((RemoteAttachment[])(results[0]));
        }

        /// <remarks/>
        public void getAttachmentsFromIssueAsync(string in0, string in1) {
            this.getAttachmentsFromIssueAsync(in0, in1, null);
        }

        /// <remarks/>
        public void getAttachmentsFromIssueAsync(string in0, string in1, object userState) {
            if ((this.getAttachmentsFromIssueOperationCompleted == null)) {
                this.getAttachmentsFromIssueOperationCompleted = new System.Threading.SendOrPostCallback(this.OngetAttachmentsFromIssueOperationCompleted);
            }
            this.InvokeAsync("getAttachmentsFromIssue", new object[] {
                        in0,
                        in1}, this.getAttachmentsFromIssueOperationCompleted, userState);
        }

        private void OngetAttachmentsFromIssueOperationCompleted(object arg) {
            if ((this.getAttachmentsFromIssueCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.getAttachmentsFromIssueCompleted(this, new getAttachmentsFromIssueCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("", RequestNamespace="http://soap.rpc.jira.atlassian.com", ResponseNamespace="http://soapserver.example:8080/rpc/soap/jirasoapservice-v2")]
        [return: System.Xml.Serialization.SoapElementAttribute("hasPermissionToEditCommentReturn")]
        public bool hasPermissionToEditComment(string in0, RemoteComment in1) {
            object[] results = this.Invoke("hasPermissionToEditComment", new object[] {
                        in0,
                        in1});
            return ((bool)(results[0]));
        }

        /// <remarks/>
        public System.IAsyncResult BeginhasPermissionToEditComment(string in0, RemoteComment in1, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("hasPermissionToEditComment", new object[] {
                        in0,
                        in1}, callback, asyncState);
        }

        /// <remarks/>
        public bool EndhasPermissionToEditComment(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
    }
}

#pragma warning restore 1591
