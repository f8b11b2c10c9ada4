/*
 * Factory helper that returns a new, default-constructed CustomerManage on each call.
 */
namespace EDPortal.BLL.MM.CRM
{
    public class CRMHelper
    {
        public static CustomerManage CreateEmptyCustomer()
        {
            return new CustomerManage();
        }
    }
}
