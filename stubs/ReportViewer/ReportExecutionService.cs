// Stand-in for the report viewer's SOAP proxy of the Reporting Services 2005 execution endpoint
// (Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution in the report viewer
// assembly): ReportExecutionService with the ListRenderingExtensions calls LorvaTor makes, each sent as
// its SOAP call through SoapHttpClientProtocol.Invoke/InvokeAsync.
namespace Microsoft.Reporting.WinForms.Internal.Soap.ReportingServices2005.Execution
{
    using System;
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name = "ReportExecutionServiceSoap", Namespace = ReportExecutionService.Namespace)]
    public class ReportExecutionService : SoapHttpClientProtocol
    {
        public const string Namespace = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";

        private System.Threading.SendOrPostCallback ListRenderingExtensionsOperationCompleted;

        public event ListRenderingExtensionsCompletedEventHandler ListRenderingExtensionsCompleted;

        [SoapDocumentMethod(Namespace + "/ListRenderingExtensions", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlArray("Extensions")]
        [return: XmlArrayItem("Extension", IsNullable = false)]
        public Extension[] ListRenderingExtensions()
        {
            object[] results = this.Invoke("ListRenderingExtensions", new object[0]);
            return (Extension[])results[0];
        }

        public void ListRenderingExtensionsAsync()
        {
            ListRenderingExtensionsAsync(null);
        }

        public void ListRenderingExtensionsAsync(object userState)
        {
            if (ListRenderingExtensionsOperationCompleted == null)
                ListRenderingExtensionsOperationCompleted = new System.Threading.SendOrPostCallback(OnListRenderingExtensionsOperationCompleted);
            this.InvokeAsync("ListRenderingExtensions", new object[0], ListRenderingExtensionsOperationCompleted, userState);
        }

        private void OnListRenderingExtensionsOperationCompleted(object arg)
        {
            if (ListRenderingExtensionsCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                ListRenderingExtensionsCompleted(this, new ListRenderingExtensionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    public delegate void ListRenderingExtensionsCompletedEventHandler(object sender, ListRenderingExtensionsCompletedEventArgs e);

    public class ListRenderingExtensionsCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal ListRenderingExtensionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public Extension[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (Extension[])this.results[0];
            }
        }
    }

    [XmlType(Namespace = ReportExecutionService.Namespace)]
    public enum ExtensionTypeEnum
    {
        Delivery,
        Render,
        Data,
        All,
    }

    [XmlType(Namespace = ReportExecutionService.Namespace)]
    public class Extension
    {
        public ExtensionTypeEnum ExtensionType;
        public string Name;
        public string LocalizedName;
        public bool Visible;
        public bool IsModelGenerationSupported;
    }
}
