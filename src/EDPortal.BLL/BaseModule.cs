using System.Collections.Generic;
using Belbeto.SqlDialect;
using Belbeto.SOA;
namespace EDPortal.BLL
{
    /// <summary>
    /// 业务模块类（用于业务静态方法的业务模块）
    /// </summary>
    public abstract class BaseModule : IModule
    {
        /// <summary>
        /// 创建新对象方法
        /// </summary>
        /// <typeparam name="T">创建对象，如： var car=Obj.CreateObj&lt;Car&gt;();</typeparam>
        /// <returns>对象实体</returns>
        public static T CreateObj<T>() where T : IObj, new()
        {
            // This only constructs the object; nothing is written until the caller inserts or
            // saves it.
            return new T();
        }
        /// <summary>
        /// 根据主键获取对象方法
        /// </summary>
        /// <param name="id">记录的主键</param>
        /// <returns>对象实体</returns>
        public static T GetObj<T>(object id) where T : class,IObj
        {
            return SqlMapperExtensions.Get<T>(AppConfig.PortalDataBase, id);
        }
        /// <summary>
        /// 根据业务模型的属性过滤条件获取对象列表方法
        /// var attrs = new Dictionary&lt;string, List&lt;string&gt;&gt;();
        /// attrs.Add("Name", new List&lt;string&gt; { "xxx"});
        /// attrs.Add("TeamLeader", new List&lt;string&gt; { "xxxx", "zzz" });
        /// var Team_list = BaseModule.GetObjByAttr&lt;Team&gt;(attrs);
        /// </summary>
        /// <param name="attrs"></param>
        /// <param name="sortStr"></param>
        /// <returns></returns>
        public static List<T> GetObjByAttr<T>(Dictionary<string, List<string>> attrs = null, string sortStr = null) where T : class,IObj
        {
            // Both filters are optional. A call with a bare null as the only argument binds to the
            // ConditionItem overload instead, because that overload needs no defaulted parameter.
            return SqlMapperExtensions.GetByAttr<T>(AppConfig.PortalDataBase, attrs,sortStr);
        }

        /// <summary>
        /// 根据ConditionItem列表的SQL语言，获取对象列表方法
        /// var conditions = new List&lt;ConditionItem&gt;();
        /// conditions.Add(new ConditionItem() { BeginGroup = "(", FieldName = "Name", Operator = ConditionOperator.Equal, Value_DBType = FieldType.NVarchar, Value = "xxxx", EndGroup = ")" });
        /// conditions.Add(new ConditionItem() { BeginGroup = "(", FieldName = "Flag", Operator = ConditionOperator.NotEqual, Value = "2", EndGroup = ")" });
        /// var Team_List = BaseModule.GetObjByAttr&lt;Team&gt;(conditions);
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public static List<T> GetObjByAttr<T>(List<ConditionItem> conditions) where T : class,IObj
        {
            string sqlWhere = string.Empty;
            var conditionExp = new ConditionExp() { Items = conditions };

            // The SQL text follows the dialect the factory reports, while the query runs against
            // AppConfig.PortalDataBase. Both must be the same database kind for the text to be
            // valid.
            sqlWhere = conditionExp.BuildSqlStr(SqlDialectFactory.DBDialectInstance.SqlDialectType);
            return SqlMapperExtensions.GetByAttr<T>(AppConfig.PortalDataBase, sqlWhere);
        }
        /// <summary>
        /// 根据业务模型的属性过滤条件与ConditionItem列表的SQL语言，获取对象列表方法
        /// var attrs = new Dictionary&lt;string, List&lt;string&gt;&gt;();
        /// attrs.Add("Name", new List&lt;string&gt; { "xxx", "aaa" });
        /// var conditions = new List&lt;ConditionItem&gt;();
        /// conditions.Add(new ConditionItem() { BeginGroup = "(", FieldName = "UserCode", Operator = ConditionOperator.Equal, Value_DBType = FieldType.NVarchar, Value = "zzzz", EndGroup = ")" });
        /// conditions.Add(new ConditionItem() { BeginGroup = "(", FieldName = "Flag", Operator = ConditionOperator.NotEqual, Value = "2", EndGroup = ")" });
        /// var Team_list = BaseModule.GetObjByAttr&lt;Team&gt;(attrs, conditions)
        /// </summary>
        /// <param name="attrs"></param>
        /// <param name="conditions"></param>
        /// <param name="sortStr"></param>
        /// <returns></returns>
        public static List<T> GetObjByAttr<T>(Dictionary<string, List<string>> attrs, List<ConditionItem> conditions, string sortStr = null) where T : class,IObj
        {
            string sqlWhere = string.Empty;
            var conditionExp = new ConditionExp() { Items = conditions };

            sqlWhere = conditionExp.BuildSqlStr(SqlDialectFactory.DBDialectInstance.SqlDialectType);
            // Unlike the conditions-only overload, this one also accepts a sort string.
            return SqlMapperExtensions.GetByAttr<T>(AppConfig.PortalDataBase, attrs, sqlWhere, sortStr);
        }

        /// <summary>
        /// 根据属性过滤条件，批量删除业务对象
        /// </summary>
        /// <param name="isLogicDelete"></param>
        /// <param name="attrs"></param>
        /// <returns></returns>
        public static int DeleteObj<T>(bool isLogicDelete, Dictionary<string, List<string>> attrs = null) where T : class,IObj
        {
            // Calling DeleteObj<T>(flag, null) does not compile, since null fits both overloads
            // equally; cast the null to pick one.
            return SqlMapperExtensions.DeleteObj<T>(AppConfig.PortalDataBase, isLogicDelete, attrs);
        }

        /// <summary>
        /// 根据ConditionItem列表的SQL语言，批量删除对象方法
        /// </summary>
        /// <param name="isLogicDelete"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public static int DeleteObj<T>(bool isLogicDelete, List<ConditionItem> conditions) where T : class,IObj
        {
            string sqlWhere = string.Empty;
            // With null conditions the filter string stays empty and is still passed on.
            if (conditions != null)
            {
                var conditionExp = new ConditionExp() { Items = conditions };
                sqlWhere = conditionExp.BuildSqlStr(SqlDialectFactory.DBDialectInstance.SqlDialectType);
            }
            return SqlMapperExtensions.DeleteObj<T>(AppConfig.PortalDataBase, isLogicDelete, sqlWhere);
        }

       /// <summary>
       /// 根据ID获取业务数据对象数据集合，为业务模型对象的属性与对应值集合（表属性_连接符_表属性之间存在多对一或者一对多关系的）
       /// </summary>
       /// <typeparam name="T"></typeparam>
       /// <param name="id"></param>
       /// <returns></returns>
        public static Dictionary<string, string> GetBizObjData<T>(object id) where T : class, IObj
        {
            return SqlMapperExtensions.GetBizObjData<T>(AppConfig.PortalDataBase,id);
        }
    }
}
