// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.Standard.WorkflowFactory: the engine's in-memory catalogue of
// the workflow forms (WORKFLOWFORMDEFINITION), read once from the portal database; publishing changes its Flag.
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.XPDL.Standard
{
    public static class WorkflowFactory
    {
        private static List<WorkflowForm> allWorkflows;

        public static List<WorkflowForm> AllWorkflows
        {
            get
            {
                if (allWorkflows == null)
                {
                    var list = new List<WorkflowForm>();
                    DataTable table = DatabaseFactory.CreateDatabase("PortalDataBase")
                        .ExecuteDataSet(CommandType.Text, "SELECT OBJECTID, FLAG FROM WORKFLOWFORMDEFINITION").Tables[0];
                    foreach (DataRow row in table.Rows)
                        list.Add(new WorkflowForm { ObjectId = row["OBJECTID"].ToString(), Flag = row["FLAG"] == System.DBNull.Value ? 0 : System.Convert.ToInt32(row["FLAG"]) });
                    allWorkflows = list;
                }
                return allWorkflows;
            }
        }
    }

    /// <summary>One workflow form of the catalogue.</summary>
    public class WorkflowForm
    {
        public string ObjectId { get; set; }

        public int Flag { get; set; }
    }
}
