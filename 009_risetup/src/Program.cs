/*
 * Defines a three-value enumeration of server types.
 */
using Microsoft.Web.Administration;
using System.Data.Sql;
using System.Windows.Forms;
using System.Management;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Common;
using Microsoft.AnalysisServices;
using Microsoft.AnalysisServices.Xmla;
using Microsoft.AnalysisServices.AdomdClient;

namespace risetup
{
    /// <summary>
    /// Members take the default int numbering 0, 1 and 2, so an unassigned field of this type reads
    /// as RIStandAlone.
    /// </summary>
    enum RITypeServer
    {
        RIStandAlone,
        RERIDedicated,
        RIStandAloneWithoutReplication
    }
}
