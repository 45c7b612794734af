// Web reference proxy for the Reporting Services 2005 management endpoint (ReportService2005.asmx),
// written as such a generated proxy is: each method sends its SOAP call through
// SoapHttpClientProtocol.Invoke/InvokeAsync. It holds the methods and types LorvaTor calls.
namespace LorvaTor.ReportService
{
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name = "ReportingService2005Soap", Namespace = ReportingService2005.Namespace)]
    [XmlInclude(typeof(DataSourceDefinitionOrReference))]
    [XmlInclude(typeof(ParameterValueOrFieldReference))]
    public partial class ReportingService2005 : SoapHttpClientProtocol
    {
        /// <summary>
        /// Every SOAP action, request and response wrapper and serialized type below is qualified
        /// with this one string. It therefore has to equal the namespace the report server's
        /// endpoint declares, or the server will not recognise the requests and the responses will
        /// not deserialize.
        /// </summary>
        public const string Namespace = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";

        /// <summary>
        /// These are the completion callbacks for the three asynchronous calls. Each is created on
        /// the first Async call of its kind and then reused by every later call on the same
        /// instance.
        /// </summary>
        private System.Threading.SendOrPostCallback ListJobsOperationCompleted;
        private System.Threading.SendOrPostCallback ListSubscriptionsOperationCompleted;
        private System.Threading.SendOrPostCallback SetSubscriptionPropertiesOperationCompleted;

        /// <summary>
        /// Each method marked with SoapHeaderAttribute("BatchHeaderValue") sends this field as a
        /// SOAP header. Setting it to a BatchHeader whose BatchID came from CreateBatch puts those
        /// calls into that batch. The field stays set for every later marked call on this instance
        /// until it is replaced or cleared.
        /// </summary>
        public BatchHeader BatchHeaderValue;

        /// <summary>
        /// The matching On...OperationCompleted method raises these only when a handler is
        /// attached; without one, the outcome of the asynchronous call is dropped.
        /// </summary>
        public event ListJobsCompletedEventHandler ListJobsCompleted;
        public event ListSubscriptionsCompletedEventHandler ListSubscriptionsCompleted;
        public event SetSubscriptionPropertiesCompletedEventHandler SetSubscriptionPropertiesCompleted;

        /// <summary>
        /// The endpoint address comes from the application settings. Pointing at another server
        /// means changing that setting, or assigning Url after construction and before the first
        /// call.
        /// </summary>
        public ReportingService2005()
        {
            this.Url = global::LorvaTor.Properties.Settings.Default.LorvaTor_ReportService_ReportingService2005;
        }

        /// <summary>
        /// Carries the batch header. Invoke sends the object array as the call's parameters by
        /// position, so the array must keep the declared order: folder name, parent path, then
        /// properties.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CreateFolder", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateFolder(string Folder, string Parent, [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)] Property[] Properties)
        {
            // Nothing is returned; a SOAP fault from the server comes back as a SoapException
            // thrown out of Invoke.
            this.Invoke("CreateFolder", new object[] { Folder, Parent, Properties });
        }

        /// <summary>
        /// Definition is serialized as a DataSourceDefinition, so its two Specified flags decide
        /// whether ImpersonateUser and Enabled are sent at all.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CreateDataSource", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateDataSource(string DataSource, string Parent, bool Overwrite, DataSourceDefinition Definition, [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)] Property[] Properties)
        {
            this.Invoke("CreateDataSource", new object[] { DataSource, Parent, Overwrite, Definition, Properties });
        }

        /// <summary>
        /// A read, so it carries no batch header. The Properties array names the system properties
        /// wanted, and results[0] holds the Property items from the response's Values element.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetSystemProperties", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Values")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable = false)]
        public Property[] GetSystemProperties([System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)] Property[] Properties)
        {
            object[] results = this.Invoke("GetSystemProperties", new object[] { Properties });
            return (Property[])results[0];
        }

        /// <summary>
        /// Batchable write of the same Property name and value pairs that GetSystemProperties
        /// returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/SetSystemProperties", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetSystemProperties([System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)] Property[] Properties)
        {
            this.Invoke("SetSystemProperties", new object[] { Properties });
        }

        /// <summary>
        /// Item is a catalog path, and the Property items in the request choose which values come
        /// back. results[0] is cast to the array type the return attributes declare.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetProperties", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Values")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable = false)]
        public Property[] GetProperties(string Item, [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)] Property[] Properties)
        {
            object[] results = this.Invoke("GetProperties", new object[] { Item, Properties });
            return (Property[])results[0];
        }

        /// <summary>
        /// Tasks are Task items of the kind ListTasks returns for a scope; the call carries the
        /// batch header.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CreateRole", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateRole(string Name, string Description, [System.Xml.Serialization.XmlArrayItemAttribute("Task", IsNullable=false)] Task[] Tasks)
        {
            this.Invoke("CreateRole", new object[] { Name, Description, Tasks });
        }

        /// <summary>
        /// Same shape as CreateRole, sent with the name of a role that already exists.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/SetRoleProperties", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetRoleProperties(string Name, string Description, [System.Xml.Serialization.XmlArrayItemAttribute("Task", IsNullable=false)] Task[] Tasks)
        {
            this.Invoke("SetRoleProperties", new object[] { Name, Description, Tasks });
        }

        /// <summary>
        /// The response holds the tasks first and the description second. So results[0] is the
        /// return value and results[1] fills the out parameter; out values always follow the return
        /// value in their declared order.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetRoleProperties", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Tasks")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Task", IsNullable = false)]
        public Task[] GetRoleProperties(string Name, out string Description)
        {
            object[] results = this.Invoke("GetRoleProperties", new object[] { Name });
            Description = (string)results[1];
            return (Task[])results[0];
        }

        /// <summary>
        /// SecurityScope goes out as its member name (System, Catalog, Model or All) and limits
        /// which roles come back.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/ListRoles", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Roles")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Role", IsNullable = false)]
        public Role[] ListRoles(SecurityScopeEnum SecurityScope)
        {
            object[] results = this.Invoke("ListRoles", new object[] { SecurityScope });
            return (Role[])results[0];
        }

        /// <summary>
        /// Takes the same scope values as ListRoles; it lists the tasks that CreateRole and
        /// SetRoleProperties accept.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/ListTasks", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Tasks")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Task", IsNullable = false)]
        public Task[] ListTasks(SecurityScopeEnum SecurityScope)
        {
            object[] results = this.Invoke("ListTasks", new object[] { SecurityScope });
            return (Task[])results[0];
        }

        /// <summary>
        /// Has no parameters, hence the empty object array. Each returned Policy pairs a group or
        /// user name with its Roles.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetSystemPolicies", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Policies")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Policy", IsNullable = false)]
        public Policy[] GetSystemPolicies()
        {
            object[] results = this.Invoke("GetSystemPolicies", new object[0]);
            return (Policy[])results[0];
        }

        /// <summary>
        /// Batchable write of the Policy items that GetSystemPolicies returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/SetSystemPolicies", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetSystemPolicies([System.Xml.Serialization.XmlArrayItemAttribute("Policy", IsNullable=false)] Policy[] Policies)
        {
            this.Invoke("SetSystemPolicies", new object[] { Policies });
        }

        /// <summary>
        /// results[1] fills InheritParent, which tells whether the item's policies come from its
        /// parent; results[0] is the Policy array itself.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetPolicies", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Policies")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Policy", IsNullable = false)]
        public Policy[] GetPolicies(string Item, out bool InheritParent)
        {
            object[] results = this.Invoke("GetPolicies", new object[] { Item });
            InheritParent = (bool)results[1];
            return (Policy[])results[0];
        }

        /// <summary>
        /// Batchable write of an item's Policy list, shaped like the one GetPolicies returns.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/SetPolicies", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetPolicies(string Item, [System.Xml.Serialization.XmlArrayItemAttribute("Policy", IsNullable=false)] Policy[] Policies)
        {
            this.Invoke("SetPolicies", new object[] { Item, Policies });
        }

        /// <summary>
        /// Each Operation element of the response becomes one plain string in the returned array.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetSystemPermissions", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Permissions")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Operation", IsNullable = false)]
        public string[] GetSystemPermissions()
        {
            object[] results = this.Invoke("GetSystemPermissions", new object[0]);
            return (string[])results[0];
        }

        /// <summary>
        /// Sent without the batch header. The returned ID is what a caller stores in
        /// BatchHeaderValue.BatchID before the calls it wants grouped.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CreateBatch", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("BatchID")]
        public string CreateBatch()
        {
            object[] results = this.Invoke("CreateBatch", new object[0]);
            return (string)results[0];
        }

        /// <summary>
        /// Carries the header, so BatchHeaderValue must still hold the batch ID when this runs; the
        /// calls gathered under that ID are carried out by it.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/ExecuteBatch", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void ExecuteBatch()
        {
            this.Invoke("ExecuteBatch", new object[0]);
        }

        /// <summary>
        /// Item is a catalog path; like the other writes here, the call can join a batch.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/DeleteItem", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteItem(string Item)
        {
            this.Invoke("DeleteItem", new object[] { Item });
        }

        /// <summary>
        /// The definition arrives base64-encoded in the Definition element, and the serializer
        /// turns it into this byte array; the bytes are the stored definition document.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetReportDefinition", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Definition")]
        public byte[] GetReportDefinition(string Report)
        {
            object[] results = this.Invoke("GetReportDefinition", new object[] { Report });
            return (byte[])results[0];
        }

        /// <summary>
        /// Definition goes out base64-encoded. results[0] holds whatever Warning items the response
        /// lists, read through their Severity and Message fields.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CreateReport", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Warnings")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Warning", IsNullable = false)]
        public Warning[] CreateReport(string Report, string Parent, bool Overwrite, byte[] Definition, [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)] Property[] Properties)
        {
            object[] results = this.Invoke("CreateReport", new object[] { Report, Parent, Overwrite, Definition, Properties });
            return (Warning[])results[0];
        }

        /// <summary>
        /// Link is the path of the existing report the new linked report points at; Report and
        /// Parent name and place the new one.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CreateLinkedReport", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void CreateLinkedReport(string Report, string Parent, string Link, [System.Xml.Serialization.XmlArrayItemAttribute("Property", IsNullable=false)] Property[] Properties)
        {
            this.Invoke("CreateLinkedReport", new object[] { Report, Parent, Link, Properties });
        }

        /// <summary>
        /// Each returned DataSource holds in Item one of three subtypes, chosen by the element the
        /// server sent, so callers test Item's runtime type.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetItemDataSources", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("DataSources")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("DataSource", IsNullable = false)]
        public DataSource[] GetItemDataSources(string Item)
        {
            object[] results = this.Invoke("GetItemDataSources", new object[] { Item });
            return (DataSource[])results[0];
        }

        /// <summary>
        /// A DataSource whose Item is a DataSourceReference binds the item to a shared data source;
        /// a DataSourceDefinition embeds the connection instead.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/SetItemDataSources", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetItemDataSources(string Item, [System.Xml.Serialization.XmlArrayItemAttribute("DataSource", IsNullable=false)] DataSource[] DataSources)
        {
            this.Invoke("SetItemDataSources", new object[] { Item, DataSources });
        }

        /// <summary>
        /// Blocking form; ListJobsAsync starts the same call without waiting.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/ListJobs", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("Jobs")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Job", IsNullable = false)]
        public Job[] ListJobs()
        {
            object[] results = this.Invoke("ListJobs", new object[0]);
            return (Job[])results[0];
        }

        /// <summary>
        /// Passes a null userState, so handlers cannot tell two outstanding calls apart by
        /// UserState.
        /// </summary>
        public void ListJobsAsync()
        {
            ListJobsAsync(null);
        }

        /// <summary>
        /// InvokeAsync starts the call and returns at once. The result reaches
        /// OnListJobsOperationCompleted through the synchronization context current at the start,
        /// so a call started on a Windows Forms thread completes on that thread.
        /// </summary>
        public void ListJobsAsync(object userState)
        {
            if (ListJobsOperationCompleted == null)
                ListJobsOperationCompleted = new System.Threading.SendOrPostCallback(OnListJobsOperationCompleted);
            this.InvokeAsync("ListJobs", new object[0], ListJobsOperationCompleted, userState);
        }

        /// <summary>
        /// The argument is the InvokeCompletedEventArgs built by InvokeAsync.
        /// </summary>
        private void OnListJobsOperationCompleted(object arg)
        {
            if (ListJobsCompleted != null)
            {
                // After a failed or cancelled call, Results may be empty. It is passed on anyway,
                // because only the Result property reads it, and that property rethrows first.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = (System.Web.Services.Protocols.InvokeCompletedEventArgs)arg;
                ListJobsCompleted(this, new ListJobsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// JobID comes from a Job returned by ListJobs; results[0] is the server's boolean answer.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CancelJob", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool CancelJob(string JobID)
        {
            object[] results = this.Invoke("CancelJob", new object[] { JobID });
            return (bool)results[0];
        }

        /// <summary>
        /// Carries the batch header. results[0] is the new subscription's ID, the key that
        /// GetSubscriptionProperties, SetSubscriptionProperties and DeleteSubscription take.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/CreateSubscription", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("SubscriptionID")]
        public string CreateSubscription(string Report, ExtensionSettings ExtensionSettings, string Description, string EventType, string MatchData, [System.Xml.Serialization.XmlArrayItemAttribute("ParameterValue", IsNullable=false)] ParameterValue[] Parameters)
        {
            object[] results = this.Invoke("CreateSubscription", new object[] { Report, ExtensionSettings, Description, EventType, MatchData, Parameters });
            return (string)results[0];
        }

        /// <summary>
        /// Takes CreateSubscription's arguments, but with a subscription ID in place of the report
        /// path.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/SetSubscriptionProperties", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SetSubscriptionProperties(string SubscriptionID, ExtensionSettings ExtensionSettings, string Description, string EventType, string MatchData, [System.Xml.Serialization.XmlArrayItemAttribute("ParameterValue", IsNullable=false)] ParameterValue[] Parameters)
        {
            this.Invoke("SetSubscriptionProperties", new object[] { SubscriptionID, ExtensionSettings, Description, EventType, MatchData, Parameters });
        }

        /// <summary>
        /// Passes a null userState, like ListJobsAsync().
        /// </summary>
        public void SetSubscriptionPropertiesAsync(string SubscriptionID, ExtensionSettings ExtensionSettings, string Description, string EventType, string MatchData, [System.Xml.Serialization.XmlArrayItemAttribute("ParameterValue", IsNullable=false)] ParameterValue[] Parameters)
        {
            SetSubscriptionPropertiesAsync(SubscriptionID, ExtensionSettings, Description, EventType, MatchData, Parameters, null);
        }

        /// <summary>
        /// Same lazy callback creation as ListJobsAsync; the positional array keeps the synchronous
        /// method's order.
        /// </summary>
        public void SetSubscriptionPropertiesAsync(string SubscriptionID, ExtensionSettings ExtensionSettings, string Description, string EventType, string MatchData, ParameterValue[] Parameters, object userState)
        {
            if (SetSubscriptionPropertiesOperationCompleted == null)
                SetSubscriptionPropertiesOperationCompleted = new System.Threading.SendOrPostCallback(OnSetSubscriptionPropertiesOperationCompleted);
            this.InvokeAsync("SetSubscriptionProperties", new object[] { SubscriptionID, ExtensionSettings, Description, EventType, MatchData, Parameters }, SetSubscriptionPropertiesOperationCompleted, userState);
        }

        /// <summary>
        /// Nothing is returned by this call, so only its error, cancel state and user state reach
        /// the handler.
        /// </summary>
        private void OnSetSubscriptionPropertiesOperationCompleted(object arg)
        {
            if (SetSubscriptionPropertiesCompleted != null)
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = (System.Web.Services.Protocols.InvokeCompletedEventArgs)arg;
                // Uses the base AsyncCompletedEventArgs, because the call has no result, and
                // ignores invokeArgs.Results.
                SetSubscriptionPropertiesCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// The response is unpacked by position: 0 Owner (the return value), 1 ExtensionSettings, 2
        /// Description, 3 Active, 4 Status, 5 EventType, 6 MatchData and 7 Parameters. That makes
        /// eight entries, in the order the out parameters are declared.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/GetSubscriptionProperties", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("Owner")]
        public string GetSubscriptionProperties(string SubscriptionID, out ExtensionSettings ExtensionSettings, out string Description, out ActiveState Active, out string Status, out string EventType, out string MatchData, [System.Xml.Serialization.XmlArrayItemAttribute("ParameterValue", IsNullable=false)] out ParameterValue[] Parameters)
        {
            object[] results = this.Invoke("GetSubscriptionProperties", new object[] { SubscriptionID });
            ExtensionSettings = (ExtensionSettings)results[1];
            Description = (string)results[2];
            Active = (ActiveState)results[3];
            Status = (string)results[4];
            EventType = (string)results[5];
            MatchData = (string)results[6];
            Parameters = (ParameterValue[])results[7];
            return (string)results[0];
        }

        /// <summary>
        /// Report and Owner narrow the list to one report's subscriptions and one owner.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/ListSubscriptions", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlArrayAttribute("SubscriptionItems")]
        [return: System.Xml.Serialization.XmlArrayItemAttribute("Subscription", IsNullable = false)]
        public Subscription[] ListSubscriptions(string Report, string Owner)
        {
            object[] results = this.Invoke("ListSubscriptions", new object[] { Report, Owner });
            return (Subscription[])results[0];
        }

        /// <summary>
        /// Passes a null userState.
        /// </summary>
        public void ListSubscriptionsAsync(string Report, string Owner)
        {
            ListSubscriptionsAsync(Report, Owner, null);
        }

        /// <summary>
        /// Same lazy callback creation as ListJobsAsync; Report and Owner keep their positions.
        /// </summary>
        public void ListSubscriptionsAsync(string Report, string Owner, object userState)
        {
            if (ListSubscriptionsOperationCompleted == null)
                ListSubscriptionsOperationCompleted = new System.Threading.SendOrPostCallback(OnListSubscriptionsOperationCompleted);
            this.InvokeAsync("ListSubscriptions", new object[] { Report, Owner }, ListSubscriptionsOperationCompleted, userState);
        }

        /// <summary>
        /// Raised only with a handler attached, on the context where the call started.
        /// </summary>
        private void OnListSubscriptionsOperationCompleted(object arg)
        {
            if (ListSubscriptionsCompleted != null)
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = (System.Web.Services.Protocols.InvokeCompletedEventArgs)arg;
                // Wraps Results so that ListSubscriptionsCompletedEventArgs.Result can rethrow
                // before reading it.
                ListSubscriptionsCompleted(this, new ListSubscriptionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Carries the batch header; SubscriptionID is the value CreateSubscription returned.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("BatchHeaderValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute(Namespace + "/DeleteSubscription", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void DeleteSubscription(string SubscriptionID)
        {
            this.Invoke("DeleteSubscription", new object[] { SubscriptionID });
        }    }

    /// <summary>
    /// Handlers get ListJobsCompletedEventArgs, whose Result yields the Job array.
    /// </summary>
    public delegate void ListJobsCompletedEventHandler(object sender, ListJobsCompletedEventArgs e);
    public delegate void ListSubscriptionsCompletedEventHandler(object sender, ListSubscriptionsCompletedEventArgs e);
    /// <summary>
    /// Uses the plain AsyncCompletedEventArgs, since SetSubscriptionProperties returns nothing.
    /// </summary>
    public delegate void SetSubscriptionPropertiesCompletedEventHandler(object sender, AsyncCompletedEventArgs e);

    /// <summary>
    /// Keeps the raw results array from InvokeAsync beside the error, cancel and user state that
    /// the base class holds.
    /// </summary>
    public class ListJobsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal ListJobsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>
        /// RaiseExceptionIfNecessary throws a TargetInvocationException wrapping Error when the
        /// call failed, and an InvalidOperationException when it was cancelled. So results[0] is
        /// read only after a successful call.
        /// </summary>
        public Job[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (Job[])this.results[0];
            }
        }
    }

    /// <summary>
    /// Same pattern as ListJobsCompletedEventArgs, for ListSubscriptions.
    /// </summary>
    public class ListSubscriptionsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal ListSubscriptionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        /// <summary>
        /// Rethrows as ListJobsCompletedEventArgs.Result does, then casts results[0] to the
        /// Subscription array.
        /// </summary>
        public Subscription[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (Subscription[])this.results[0];
            }
        }
    }

    /// <summary>
    /// As a SoapHeader subclass it travels in the SOAP header, not the body; XmlRoot puts the
    /// header element in the service namespace.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    [XmlRoot(Namespace = ReportingService2005.Namespace, IsNullable = false)]
    public class BatchHeader : SoapHeader
    {
        /// <summary>
        /// Set to the ID that CreateBatch returns.
        /// </summary>
        public string BatchID;
    }

    /// <summary>
    /// A name and value pair; both are strings, whatever the kind of the property.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class Property
    {
        public string Name;
        public string Value;
    }

    /// <summary>
    /// One warning from CreateReport; each field is a string copied from the response element of
    /// the same name.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class Warning
    {
        public string Code;
        public string Severity;
        public string ObjectName;
        public string ObjectType;
        public string Message;
    }

    /// <summary>
    /// An empty base whose XmlInclude attributes list its three subtypes. This lets the serializer
    /// read and write them wherever a field is declared with this type.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    [XmlInclude(typeof(DataSourceDefinition))]
    [XmlInclude(typeof(DataSourceReference))]
    [XmlInclude(typeof(InvalidDataSourceReference))]
    public class DataSourceDefinitionOrReference
    {
    }

    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class DataSourceDefinition : DataSourceDefinitionOrReference
    {
        /// <summary>
        /// Extension names the data processing extension the connection uses.
        /// </summary>
        public string Extension;
        public string ConnectString;
        public bool UseOriginalConnectString;
        public bool OriginalConnectStringExpressionBased;
        /// <summary>
        /// Has no Specified flag, so it is always written. A new DataSourceDefinition therefore
        /// sends Prompt, the enum's first member, unless it is set.
        /// </summary>
        public CredentialRetrievalEnum CredentialRetrieval;
        public bool WindowsCredentials;
        public bool ImpersonateUser;
        /// <summary>
        /// XmlSerializer writes ImpersonateUser only when this is true, and sets this to true on
        /// reading only if the element was present. Left false, the server gets no ImpersonateUser
        /// at all.
        /// </summary>
        [XmlIgnore]
        public bool ImpersonateUserSpecified;
        public string Prompt;
        public string UserName;
        public string Password;
        public bool Enabled;
        /// <summary>
        /// Works like ImpersonateUserSpecified: unless it is true, Enabled is left out of the
        /// request.
        /// </summary>
        [XmlIgnore]
        public bool EnabledSpecified;
    }

    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class DataSourceReference : DataSourceDefinitionOrReference
    {
        public string Reference;
    }

    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class InvalidDataSourceReference : DataSourceDefinitionOrReference
    {
    }

    /// <summary>
    /// Values go out as member names, so a renamed member changes the wire value.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public enum CredentialRetrievalEnum
    {
        Prompt,
        Store,
        Integrated,
        None,
    }

    /// <summary>
    /// Name is the data source's name within the item; Item holds its connection or a reference.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class DataSource
    {
        public string Name;

        /// <summary>
        /// The three XmlElement attributes pick the element name from Item's runtime type, so a
        /// DataSourceReference is written as DataSourceReference. On reading, the element name
        /// decides which subtype is created.
        /// </summary>
        [XmlElement("DataSourceDefinition", typeof(DataSourceDefinition))]
        [XmlElement("DataSourceReference", typeof(DataSourceReference))]
        [XmlElement("InvalidDataSourceReference", typeof(InvalidDataSourceReference))]
        public DataSourceDefinitionOrReference Item;
    }

    /// <summary>
    /// The scope argument of ListRoles and ListTasks, written by member name.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public enum SecurityScopeEnum
    {
        System,
        Catalog,
        Model,
        All,
    }

    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class Role
    {
        public string Name;
        public string Description;
    }

    /// <summary>
    /// One task as ListTasks and GetRoleProperties return it, and as CreateRole and
    /// SetRoleProperties take it.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class Task
    {
        public string TaskID;
        public string Name;
        public string Description;
    }

    /// <summary>
    /// Roles is written with IsNullable false, so null entries are not written as nil elements.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class Policy
    {
        public string GroupUserName;
        [XmlArrayItem(IsNullable = false)]
        public Role[] Roles;
    }

    /// <summary>
    /// StartDateTime has no Specified flag, so it is always expected in each Job.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class Job
    {
        public string JobID;
        public string Name;
        public string Path;
        public string Description;
        public string Machine;
        public string User;
        public DateTime StartDateTime;
        public JobActionEnum Action;
        public JobTypeEnum Type;
        public JobStatusEnum Status;
    }

    /// <summary>
    /// What a job is doing, read by member name from the Action element.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public enum JobActionEnum
    {
        Render,
        SnapshotCreation,
        ReportHistoryCreation,
        ExecuteQuery,
    }

    [XmlType(Namespace = ReportingService2005.Namespace)]
    public enum JobTypeEnum
    {
        User,
        System,
    }

    /// <summary>
    /// The Status of a listed job, read by member name.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public enum JobStatusEnum
    {
        New,
        Running,
        CancelRequested,
    }

    /// <summary>
    /// Extension names the delivery extension. ParameterValues can mix fixed values and field
    /// references, and each derived item is written with an xsi:type naming its subtype.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class ExtensionSettings
    {
        public string Extension;
        [XmlArrayItem(IsNullable = false)]
        public ParameterValueOrFieldReference[] ParameterValues;
    }

    [XmlType(Namespace = ReportingService2005.Namespace)]
    [XmlInclude(typeof(ParameterValue))]
    [XmlInclude(typeof(ParameterFieldReference))]
    public class ParameterValueOrFieldReference
    {
    }

    /// <summary>
    /// Name is the parameter, Value its value and Label its display text.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class ParameterValue : ParameterValueOrFieldReference
    {
        public string Name;
        public string Value;
        public string Label;
    }

    /// <summary>
    /// Binds the parameter named in ParameterName to the query field named in FieldAlias, in place
    /// of a fixed value.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class ParameterFieldReference : ParameterValueOrFieldReference
    {
        public string ParameterName;
        public string FieldAlias;
    }

    /// <summary>
    /// Every flag has a Specified partner. A flag that reads false while its Specified is false was
    /// absent from the response, not reported false.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class ActiveState
    {
        public bool DeliveryExtensionRemoved;
        [XmlIgnore]
        public bool DeliveryExtensionRemovedSpecified;
        public bool SharedDataSourceRemoved;
        [XmlIgnore]
        public bool SharedDataSourceRemovedSpecified;
        public bool MissingParameterValue;
        [XmlIgnore]
        public bool MissingParameterValueSpecified;
        public bool InvalidParameterValue;
        [XmlIgnore]
        public bool InvalidParameterValueSpecified;
        public bool UnknownReportParameter;
        [XmlIgnore]
        public bool UnknownReportParameterSpecified;
    }

    /// <summary>
    /// One entry from ListSubscriptions; SubscriptionID is the key that the other subscription
    /// calls take.
    /// </summary>
    [XmlType(Namespace = ReportingService2005.Namespace)]
    public class Subscription
    {
        public string SubscriptionID;
        public string Owner;
        public string Path;
        public string VirtualPath;
        public string Report;
        public ExtensionSettings DeliverySettings;
        public string Description;
        public string Status;
        public ActiveState Active;
        public DateTime LastExecuted;
        /// <summary>
        /// When false, LastExecuted keeps default(DateTime) and carries no real time.
        /// </summary>
        [XmlIgnore]
        public bool LastExecutedSpecified;
        public string ModifiedBy;
        public DateTime ModifiedDate;
        public string EventType;
        /// <summary>
        /// Has no Specified flag, so it is always expected in each subscription.
        /// </summary>
        public bool IsDataDriven;
    }
}
