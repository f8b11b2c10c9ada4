namespace EDPortal.DAL.MM.MBM
{
    /// <summary>
    /// 市场管理枚举（同 EDPortal.BLL.MM.MMEnum）
    /// </summary>
    public class MMEnum : EDPortal.BLL.MM.MMEnum
    {
    }
}
