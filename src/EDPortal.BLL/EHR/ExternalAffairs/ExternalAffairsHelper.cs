/*
 * Static factory methods that return a new instance of one of the external-affairs business
 * classes on every call; nothing is cached or shared between callers. The overloads that take an
 * id pass it to the class constructor, so the instance is ready for its record-loading method.
 */
using Belbeto.Framework;

namespace EDPortal.BLL.EHR.ExternalAffairs
{
    public class ExternalAffairsHelper
    {
        /// <summary>
        /// 因公护照
        /// </summary>
        /// <returns></returns>
        public static BusinessPassport GetBusinessPassport()
        {
            return new BusinessPassport();
        }
        /// <summary>
        /// 因私护照
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static PrivatePassport GetPrivatePassport(string id)
        {
            return new PrivatePassport(id);
        }
        /// <summary>
        /// 因私护照
        /// </summary>
        /// <returns></returns>
        public static PrivatePassport GetPrivatePassport()
        {
            return new PrivatePassport();
        }
        /// <summary>
        /// 归还护照
        /// </summary>
        /// <returns></returns>
        public static ReturnPassport GetReturnPassport()
        {
            return new ReturnPassport();
        }

        /// <summary>
        /// 出国境保险
        /// </summary>
        /// <returns></returns>
        public static AbroadInsurance GetAbroadInsurance()
        {
            return new AbroadInsurance();
        }
        /// <summary>
        /// Passes id to the AbroadInsurance constructor, which stores it in AbroadInsuranceId for
        /// InitAbroadObjectData to read.
        /// </summary>
        public static AbroadInsurance GetAbroadInsurance(string id)
        {
            return new AbroadInsurance(id);
        }
        
    }
}
