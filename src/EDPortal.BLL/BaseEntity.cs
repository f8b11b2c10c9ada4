/*
 * Abstract base for portal business entities: it holds audit fields, the Flag status marker and a
 * business status, and persists itself by passing this instance to SqlMapperExtensions against
 * AppConfig.PortalDataBase. Partial writes take a list of property names, and whole-object calls
 * take none. UpdateFlag and UpdateBusinessStatus first set a property on the instance and then
 * update that single named column. Delete picks either a physical row removal or a logical delete
 * through Flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Belbeto.Framework;
using Belbeto.SqlDialect;
namespace EDPortal.BLL
{
    /// <summary>
    ///  实体基类
    /// </summary>
    [Serializable]
    public abstract class BaseEntity : IEntity
    {
        #region 公共属性
        /// <summary>
        /// 数据创建人ID
        /// </summary>
        public virtual string CreateUserId
        {
            get;
            set;
        }
        /// <summary>
        /// 数据创建人名称
        /// </summary>
        public virtual string CreateUserName
        {
            get;
            set;
        }
        /// <summary>
        /// 数据创建时间
        /// </summary>
        public virtual DateTime? CreateDate
        {
            get;
            set;
        }

        /// <summary>
        /// 记录最后修改人ID
        /// </summary>
        public virtual string LastModifyUserId
        {
            get;
            set;
        }
        /// <summary>
        /// 记录最后修改人名称
        /// </summary>
        public virtual string LastModifyUserName
        {
            get;
            set;
        }
        /// <summary>
        /// 记录最后修改时间
        /// </summary>
        public virtual DateTime? LastModifyDate
        {
            get;
            set;
        }
        /// <summary>
        /// The backing field starts at 0, so a new entity's Flag is 0 until it is set; nothing here
        /// limits it to the four documented values.
        /// </summary>
        private int flag = 0;
        /// <summary>
        /// Flag是Portollo框架中业务数据模型数据对象的统一标志位，
        /// 逻辑上只有4个值：0（申请）、1（正常）、2（删除）、3（暂存）
        /// </summary>
        public virtual int Flag
        {
            get { return this.flag; }
            set { this.flag = value; }
        }

        /// <summary>
        /// 记录所处的业务状态
        /// </summary>
        [Write(false)]
        public virtual string BusinessStatus
        {
            get;
            set;
        }
        /// <summary>
        /// 业务状态指针字典，BOA流程框架可以直接赋值该属性，一般情况下开发者只需要读取
        /// </summary>
        [Write(false), XmlIgnore]
        public virtual Dictionary<string, object> BusinessStatusDict
        {
            get;
            set;
        }
        #endregion
        #region 公共方法
        /// <summary>
        /// 插入记录中指定字段数值（注意不能仅包含空属性）
        /// </summary>
        public virtual void InsertProperties(List<string> propertyNames)
        {
            // Only the listed property names are passed for writing; the values come from this
            // instance.
            SqlMapperExtensions.InsertProperties(AppConfig.PortalDataBase, this, propertyNames);
        }
        /// <summary>
        /// 修改记录中指定字段数值（注意不能仅包含空属性）
        /// </summary>
        public virtual void UpdateProperties(List<string> propertyNames)
        {
            SqlMapperExtensions.UpdateProperties(AppConfig.PortalDataBase, this, propertyNames);
        }
        /// <summary>
        /// 根据逻辑删除类型更新记录
        /// </summary>
        /// <param name="flag"></param>
        public virtual void UpdateFlag(PortalDataFlag flag)
        {
            // The new value must be on the instance before UpdateProperties hands this object
            // over, or the old Flag would be the one written.
            this.Flag = (int)flag;
            UpdateProperties(new List<string>() { "Flag" });
        }
        /// <summary>
        /// 数据保存方法,Id为空字符时,则插入记录；否则更新记录
        /// </summary>
        public virtual void SaveProperties(List<string> propertyNames)
        {
            // Same call shape as InsertProperties and UpdateProperties; whether a row is inserted
            // or updated is decided inside SqlMapperExtensions.SaveProperties.
            SqlMapperExtensions.SaveProperties(AppConfig.PortalDataBase, this, propertyNames);
        }
        /// <summary>
        /// 插入记录
        /// </summary>
        public virtual void Insert()
        {
            SqlMapperExtensions.Insert(AppConfig.PortalDataBase, this);
        }
        /// <summary>
        /// 更新记录
        /// </summary>
        public virtual void Update()
        {
            SqlMapperExtensions.Update(AppConfig.PortalDataBase, this);
        }

        /// <summary>
        /// 数据保存方法,Id为空字符时,则插入记录；否则更新记录
        /// </summary>
        public virtual void Save()
        {
            SqlMapperExtensions.Save(AppConfig.PortalDataBase, this);
        }
        /// <summary>
        /// 删除记录
        /// </summary>
        /// <param name="isLogicDelete">是否逻辑删除</param>
        public virtual void Delete(bool isLogicDelete)
        {
            // When true, the row stays in place and goes through
            // UpdateFlag(PortalDataFlag.Deleted); when false, the row is removed through
            // SqlMapperExtensions.Delete.
            if (!isLogicDelete)
            {
                SqlMapperExtensions.Delete(AppConfig.PortalDataBase, this);
            }
            else
            {
                this.UpdateFlag(PortalDataFlag.Deleted);
            }
        }
        /// <summary>
        /// Activity_Begin方法处理对象，可以更新该对象的业务状态。
        /// 格式为“流程名称.环节名称”，对于同一环节出现多次的情况，可以添加－1 -2指定枚举记录，一般情况下该参数不需要描述
        /// </summary>
        /// <param name="activityName">Activity_Begin方法处理对象，可以更新该对象的业务状态。格式为“流程名称.环节名称”“流程名称.环节名称.环节完成名称”，对于同一环节出现多次的情况，可以添加－1 -2指定枚举记录，一般情况下该参数不需要描述</param>
        public virtual void UpdateBusinessStatus(string activityName)
        {
            // A null dictionary or a missing key leaves BusinessStatus unchanged and writes
            // nothing. For example, with the dictionary {"Leave.Approve": "Approved"} and
            // activityName "Leave.Approve", BusinessStatus becomes "Approved" and only that column
            // is updated.
            if (BusinessStatusDict != null && BusinessStatusDict.Keys.Contains<string>(activityName))
            {
                // Convert.ToString turns a null stored value into an empty string, so a present
                // key with a null value still writes a status.
                string strBusinessStatus = Convert.ToString(this.BusinessStatusDict[activityName]);
                this.BusinessStatus = strBusinessStatus;
                // The column is named explicitly here, even though the property carries
                // Write(false).
                this.UpdateProperties(new List<string> { "BusinessStatus" });
            }
        }
        #endregion
    }
}
