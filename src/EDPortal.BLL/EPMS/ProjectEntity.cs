/*
 * Internal class whose only member is an empty parameterless constructor.
 */
namespace EDPortal.BLL.EPMS
{
    /// <summary>
    /// 工程级实体
    /// </summary>
    class ProjectEntity
    {
        public ProjectEntity()
        {

        }
    }
}
