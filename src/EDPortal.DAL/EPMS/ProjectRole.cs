namespace EDPortal.DAL.EPMS
{
    /// <summary>
    /// 项目角色（名称即组织角色名）
    /// </summary>
    public enum ProjectRole
    {
        /// <summary>
        /// The type's rule is that the member name is the organization role name, so renaming this
        /// changes which role it stands for.
        /// </summary>
        项目设计负责人
    }
}
