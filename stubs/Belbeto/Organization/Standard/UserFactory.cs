// Stand-in for the Belbeto platform's organization service: Belbeto.Organization.Standard.UserFactory, which makes the
// users of a list of ids from the portal's OrganizationUsers table.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.Organization.Standard
{
    public class UserFactory
    {
        public Users CreateUsers<T>(List<T> userIds)
        {
            var users = new Users();
            if (userIds == null || userIds.Count == 0)
                return users;
            string ids = string.Join(",", userIds.Select(id => "'" + id.ToString().ToUpper().Replace("'", "''") + "'"));
            DataTable table = DatabaseFactory.CreateDatabase("PortalDataBase").ExecuteDataSet(CommandType.Text,
                "SELECT UserId, UserName, LoginId FROM OrganizationUsers WHERE UPPER(UserId) IN (" + ids + ")").Tables[0];
            foreach (DataRow row in table.Rows)
                users.Add(new User { UserId = row["UserId"].ToString(), UserName = row["UserName"] as string, LoginId = row["LoginId"] as string });
            return users;
        }
    }
}
