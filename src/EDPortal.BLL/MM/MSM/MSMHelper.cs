/*
 * Static factory that hands out a new, empty ProjectSplitInfo.
 */
namespace EDPortal.BLL.MM.MSM
{
    public class MSMHelper : BaseModule
    {
        public static ProjectSplitInfo CreateEmptyQualifiedInfo()
        {
            return new ProjectSplitInfo();
        }
    }
}
