// Stand-in for SSIS's Execute SQL task (Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask), whose namespace
// risetup imports; a task's SqlStatementSource is set through TaskHost.Properties (see Runtime.cs).
namespace Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask
{
    public class ExecuteSQLTask
    {
        public string SqlStatementSource { get; set; }
    }
}
