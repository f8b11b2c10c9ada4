/*
 * Creates a data-access object for type T by reflection. The name in T's ModuleAttribute selects
 * the class, and the current SQL dialect selects the namespace and assembly: SQL Server goes to
 * EDPortal.DALSql and Oracle to EDPortal.DALOracle. Any other dialect throws before any type
 * lookup.
 */
#region

using System;
using SimpleInjector;
using Belbeto.SqlDialect;

#endregion

namespace EDPortal.BLL
{
    public class DALFactory
    {
        private const string DALORACLE = "EDPortal.DALOracle";
        private const string DALSQL = "EDPortal.DALSql";

        /// <summary>
        /// 按当前数据库类型创建数据访问层实例
        /// </summary>
        public static object GetDALType<T>()
        {
            string typeName = string.Empty;
            string assemblyName = string.Empty;
            string moduleName = string.Empty;
            // moduleName is set only when T carries exactly one ModuleAttribute. Otherwise it
            // stays empty, the type name ends in a bare dot, and creation fails below.
            object[] attributes = typeof(T).GetCustomAttributes(typeof(ModuleAttribute), false);
            if (attributes.Length == 1)
            {
                ModuleAttribute module = (ModuleAttribute)attributes[0];
                moduleName = module.Name;
            }
            // For example, ModuleAttribute("User") under SQL Server resolves
            // "EDPortal.DALSql.User,EDPortal.DALSql".
            if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.SqlServer)
            {
                typeName = "EDPortal.DALSql." + moduleName;
                assemblyName = DALSQL;
            }
            else if (SqlDialectFactory.DBDialectInstance.SqlDialectType == SqlType.Oracle)
            {
                typeName = "EDPortal.DALOracle." + moduleName;
                assemblyName = DALORACLE;
            }
            else
            {
                throw new Exception("还未实现数据库访问层DAL：" + SqlDialectFactory.DBDialectInstance.SqlDialectType.ToString());
            }
            try
            {
                // Type.GetType returns null for an unknown type or assembly, and
                // Activator.CreateInstance then throws. Every failure here, including a missing
                // public parameterless constructor, becomes the message naming both the assembly
                // and the type.
                return Activator.CreateInstance(Type.GetType(typeName + "," + assemblyName));
            }
            catch (Exception)
            {
                throw new Exception("请检查是否缺失程序集" + assemblyName + "，或是否已实现" + typeName);
            }
        }

        public static Container Container = new Container();
    }
}
