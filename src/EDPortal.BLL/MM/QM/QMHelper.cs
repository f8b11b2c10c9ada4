
/*
 * Static factory that hands out a new, empty QualifiedInfo.
 */
namespace EDPortal.BLL.MM.QM
{
    public class QMHelper : BaseModule
    {
        public static QualifiedInfo CreateEmptyQualifiedInfo()
        {
            return new QualifiedInfo();
        }
    }
}
