namespace EDPortal.BLL
{
    /// <summary>
    /// 字段类型
    /// </summary>
    public enum PropertyType
    {
        /// <summary>
        /// 数据库字段
        /// </summary>
        DatabaseField = 0,
        /// <summary>
        /// 扩展字段
        /// </summary>
        ExtendField = 1
    }
}
