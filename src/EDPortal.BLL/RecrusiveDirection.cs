namespace EDPortal.BLL
{
    /// <summary>
    /// 递归方向类型
    /// </summary>
    public enum RecrusiveDirection
    {
        /// <summary>
        /// 向下递归
        /// </summary>
        Down = 0,
        /// <summary>
        /// 向上递归
        /// </summary>
        Up = 1
    }
}
