/*
 * EPMSHelper creates a ProjectNotifyForm, which can supply the table query for its business data
 * and passes reads through to EPMSModule.EPMSDAL.
 */
using System.Collections.Generic;
using System.Data;
using EDPortal.BLL.EPMS.NOTApply;
using Belbeto.Portal;
using Belbeto.SOA;
using Belbeto.SqlDialect;

namespace EDPortal.BLL.EPMS.Test
{
    public class EPMSHelper
    {

        /// <summary>
        /// 工作流测试
        /// </summary>
        /// <returns></returns>
        public static ProjectNotifyForm CreateProjectNotifyForm()
        {
            // The form is returned with ProjectNotifyFormId unset, so its query matches an empty
            // id until a caller assigns one.
            ProjectNotifyForm businessForm = new ProjectNotifyForm();

            return businessForm;
        }
    }

    //TestBOEntity
    public class ProjectNotifyForm
    {
        public string ProjectNotifyFormId { get; set; }


        /// <summary>
        /// 获取业务数据集合，用于传递给流程
        /// </summary>
        /// <returns>Key:表名 value:查询语句字符串</returns>
        public Dictionary<string, string> GetBussinessObjectData()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            // Quotes in the id are doubled, and null becomes an empty literal.
            result.Add("EPMS_PROJECTNOTIFYFORM", string.Format("SELECT * FROM EPMS_PROJECTNOTIFYFORM WHERE PROJECTNOTIFYFORMID='{0}'", (ProjectNotifyFormId ?? string.Empty).Replace("'", "''")));
            return result;

        }

        public DataTable GetProject()
        {
            // All four filter arguments are passed as null.
            DataTable dt=EPMSModule.EPMSDAL.GetProj(null, null, null, null);

            return dt;
        }

        public DataTable GetProcess()
        {
            // Returns whatever table the data-access Test method produces.
            return EPMSModule.EPMSDAL.Test();
        }
    }
}
