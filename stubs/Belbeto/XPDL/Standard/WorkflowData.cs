// Stand-in for the Belbeto workflow engine's Belbeto.XPDL.Standard.WorkflowData: the engine's typed DataSet, here only
// its first table WORKFLOWPROCESSINSTANCE, whose rows give their ProcessStatus.
using System;
using System.Data;

namespace Belbeto.XPDL.Standard
{
    public class WorkflowData : DataSet
    {
        public WorkflowData()
        {
            Tables.Add(new WorkflowProcessInstanceDataTable());
        }

        public WorkflowProcessInstanceDataTable WorkflowProcessInstance
        {
            get { return (WorkflowProcessInstanceDataTable)Tables["WORKFLOWPROCESSINSTANCE"]; }
        }

        public class WorkflowProcessInstanceDataTable : DataTable
        {
            public WorkflowProcessInstanceDataTable() : base("WORKFLOWPROCESSINSTANCE")
            {
            }

            public WorkflowProcessInstanceRow this[int index]
            {
                get { return (WorkflowProcessInstanceRow)Rows[index]; }
            }

            protected override Type GetRowType()
            {
                return typeof(WorkflowProcessInstanceRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WorkflowProcessInstanceRow(builder);
            }
        }

        public class WorkflowProcessInstanceRow : DataRow
        {
            internal WorkflowProcessInstanceRow(DataRowBuilder builder) : base(builder)
            {
            }

            public int ProcessStatus
            {
                get { return Convert.ToInt32(this["PROCESSSTATUS"]); }
            }
        }
    }
}
