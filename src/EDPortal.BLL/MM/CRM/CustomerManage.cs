namespace EDPortal.BLL.MM.CRM
{
    /// <summary>
    /// 客户管理
    /// </summary>
    public class CustomerManage
    {
    }
}
