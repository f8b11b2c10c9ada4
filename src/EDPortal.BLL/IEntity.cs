using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Belbeto.Framework;
using Belbeto.SqlDialect;
namespace EDPortal.BLL
{
    /// <summary>
    /// IEntity exposes only part of BaseEntity. InsertProperties, SaveProperties and Save are not
    /// declared here, so code holding an IEntity cannot reach them. Flag is a plain int, so nothing
    /// at this level limits it to the four documented values.
    /// </summary>
    public interface IEntity : IObj
    {
        #region  公共属性
        /// <summary>
        /// 数据创建人ID
        /// </summary>
        string CreateUserId { get; set; }
        /// <summary>
        /// 数据创建人名称
        /// </summary>
        string CreateUserName { get; set; }
        /// <summary>
        /// 数据创建时间
        /// </summary>
        DateTime? CreateDate { get; set; }

        /// <summary>
        /// 记录最后修改人ID
        /// </summary>
        string LastModifyUserId { get; set; }
        /// <summary>
        /// 记录最后修改人名称
        /// </summary>
        string LastModifyUserName { get; set; }
        /// <summary>
        /// 记录最后修改时间
        /// </summary>
        DateTime? LastModifyDate { get; set; }


        /// <summary>
        /// 记录所处的业务状态
        /// </summary>
        string BusinessStatus { get; set; }

        /// <summary>
        /// Flag是Portollo框架中业务数据模型数据对象的统一标志位，
        /// 逻辑上只有4个值：0（申请）、1（正常）、2（删除）、3（暂存）
        /// </summary>
        int Flag { get; set; }

        /// <summary>
        /// 业务状态指针字典，BOA流程框架可以直接赋值该属性，一般情况下开发者只需要读取
        /// </summary>
        Dictionary<string, object> BusinessStatusDict { get; set; }
        #endregion
        #region 公共方法
        /// <summary>
        /// 修改记录中指定字段数值（注意不能仅包含空属性）
        /// </summary>
        void UpdateProperties(List<string> propertyNames);
        /// <summary>
        /// 根据逻辑删除类型更新记录
        /// </summary>
        /// <param name="flag"></param>
        void UpdateFlag(Belbeto.Framework.PortalDataFlag flag);

        /// <summary>
        /// 插入记录
        /// </summary>
        void Insert();
        /// <summary>
        /// 更新记录
        /// </summary>
        void Update();
        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="islogicDelete">是否逻辑删除</param>
        void Delete(bool islogicDelete);

        /// <summary>
        /// Activity_Begin方法处理对象，可以更新该对象的业务状态。
        /// 格式为“流程名称.环节名称”，对于同一环节出现多次的情况，可以添加－1 -2指定枚举记录，一般情况下该参数不需要描述
        /// </summary>
        /// <param name="activityName">Activity_Begin方法处理对象，可以更新该对象的业务状态。格式为“流程名称.环节名称”“流程名称.环节名称.环节完成名称”，对于同一环节出现多次的情况，可以添加－1 -2指定枚举记录，一般情况下该参数不需要描述</param>
        void UpdateBusinessStatus(string activityName);
        #endregion
    }
}
