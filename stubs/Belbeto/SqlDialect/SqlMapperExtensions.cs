// Stand-in for the Belbeto platform's ORM (Belbeto.SqlDialect.SqlMapperExtensions): reads and writes an object's row in
// the table of its [Table] attribute, keyed by its [Key] property. It maps by the object's runtime type, writes only the
// properties that are columns of the table, leaves out [Write(false)] properties unless they are named explicitly.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Belbeto.Framework;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace Belbeto.SqlDialect
{
    public static class SqlMapperExtensions
    {
        public static void Insert(Database db, object obj)
        {
            Write(db, obj, null, true);
        }

        public static void Update(Database db, object obj)
        {
            Write(db, obj, null, false);
        }

        /// <summary>Inserts when the key is empty (and gives it a new id), else updates.</summary>
        public static void Save(Database db, object obj)
        {
            Write(db, obj, null, IsEmptyKey(obj));
        }

        public static void Delete(Database db, object obj)
        {
            Map map = Map.Of(obj.GetType());
            db.ExecuteNonQuery(CommandType.Text, "DELETE FROM " + map.Table + " WHERE " + map.KeyWhere(map.Key.GetValue(obj)));
        }

        public static void InsertProperties(Database db, object obj, List<string> propertyNames)
        {
            Write(db, obj, propertyNames, true);
        }

        public static void UpdateProperties(Database db, object obj, List<string> propertyNames)
        {
            Write(db, obj, propertyNames, false);
        }

        public static void SaveProperties(Database db, object obj, List<string> propertyNames)
        {
            Write(db, obj, propertyNames, IsEmptyKey(obj));
        }

        public static T Get<T>(Database db, object id) where T : class
        {
            Map map = Map.Of(typeof(T));
            return Query<T>(db, map, map.KeyWhere(id), null).FirstOrDefault();
        }

        public static List<T> GetByAttr<T>(Database db, Dictionary<string, List<string>> attrs, string sortStr) where T : class
        {
            return GetByAttr<T>(db, attrs, null, sortStr);
        }

        public static List<T> GetByAttr<T>(Database db, string sqlWhere) where T : class
        {
            return GetByAttr<T>(db, null, sqlWhere, null);
        }

        public static List<T> GetByAttr<T>(Database db, Dictionary<string, List<string>> attrs, string sqlWhere, string sortStr) where T : class
        {
            return Query<T>(db, Map.Of(typeof(T)), Where(attrs, sqlWhere), sortStr);
        }

        public static int DeleteObj<T>(Database db, bool isLogicDelete, Dictionary<string, List<string>> attrs)
        {
            return DeleteObj<T>(db, isLogicDelete, Where(attrs, null));
        }

        public static int DeleteObj<T>(Database db, bool isLogicDelete, string sqlWhere)
        {
            Map map = Map.Of(typeof(T));
            string where = string.IsNullOrWhiteSpace(sqlWhere) ? "" : " WHERE " + sqlWhere;
            return db.ExecuteNonQuery(CommandType.Text, isLogicDelete
                ? "UPDATE " + map.Table + " SET FLAG = 2" + where
                : "DELETE FROM " + map.Table + where);
        }

        /// <summary>The business data of the object for the workflow engine: its table and the SELECT of its row.</summary>
        public static Dictionary<string, string> GetBizObjData<T>(Database db, object id)
        {
            Map map = Map.Of(typeof(T));
            return new Dictionary<string, string> { { map.Table, "SELECT * FROM " + map.Table + " WHERE " + map.KeyWhere(id) } };
        }

        private static bool IsEmptyKey(object obj)
        {
            object key = Map.Of(obj.GetType()).Key.GetValue(obj);
            return key == null || string.IsNullOrEmpty(key.ToString()) || key is Guid g && g == Guid.Empty;
        }

        private static void Write(Database db, object obj, List<string> propertyNames, bool insert)
        {
            Map map = Map.Of(obj.GetType());
            if (insert && IsEmptyKey(obj) && map.Key.PropertyType == typeof(string))
                map.Key.SetValue(obj, Guid.NewGuid().ToString().ToUpperInvariant());
            if (insert && IsEmptyKey(obj) && map.Key.PropertyType == typeof(Guid))
                map.Key.SetValue(obj, Guid.NewGuid());
            HashSet<string> columns = Columns(db, map.Table);
            List<PropertyInfo> written = map.Properties
                .Where(p => propertyNames == null ? p.GetCustomAttribute<WriteAttribute>()?.Write != false : propertyNames.Contains(p.Name, StringComparer.OrdinalIgnoreCase))
                .Where(p => p != map.Key && columns.Contains(p.Name.ToLowerInvariant()))
                .GroupBy(p => p.Name.ToLowerInvariant()).Select(g => g.First()) // one column under two property names
                .ToList();
            string sql;
            if (insert)
            {
                written.Insert(0, map.Key);
                sql = "INSERT INTO " + map.Table + " (" + string.Join(", ", written.Select(p => p.Name)) + ") VALUES ("
                    + string.Join(", ", written.Select(p => TSqlCommand.Literal(p.GetValue(obj)))) + ")";
            }
            else
            {
                if (written.Count == 0) return;
                sql = "UPDATE " + map.Table + " SET " + string.Join(", ", written.Select(p => p.Name + " = " + TSqlCommand.Literal(p.GetValue(obj))))
                    + " WHERE " + map.KeyWhere(map.Key.GetValue(obj));
            }
            db.ExecuteNonQuery(CommandType.Text, sql);
        }

        private static HashSet<string> Columns(Database db, string table)
        {
            DataTable empty = db.ExecuteDataSet(CommandType.Text, "SELECT * FROM " + table + " WHERE 1 = 0").Tables[0];
            return new HashSet<string>(empty.Columns.Cast<DataColumn>().Select(c => c.ColumnName.ToLowerInvariant()));
        }

        private static string Where(Dictionary<string, List<string>> attrs, string sqlWhere)
        {
            var parts = new List<string>();
            if (attrs != null)
                foreach (var attr in attrs)
                    parts.Add(attr.Key + " IN (" + string.Join(", ", attr.Value.Select(v => TSqlCommand.Literal(v))) + ")");
            if (!string.IsNullOrWhiteSpace(sqlWhere))
                parts.Add("(" + sqlWhere + ")");
            return string.Join(" AND ", parts);
        }

        private static List<T> Query<T>(Database db, Map map, string where, string sortStr)
        {
            string sql = "SELECT * FROM " + map.Table + (string.IsNullOrWhiteSpace(where) ? "" : " WHERE " + where)
                + (string.IsNullOrWhiteSpace(sortStr) ? "" : " ORDER BY " + sortStr);
            DataTable table = db.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                object obj = Activator.CreateInstance(typeof(T), true);
                foreach (PropertyInfo property in map.Properties)
                    if (table.Columns.Contains(property.Name) && !(row[property.Name] is DBNull))
                        property.SetValue(obj, ChangeType(row[property.Name], property.PropertyType));
                list.Add((T)obj);
            }
            return list;
        }

        private static object ChangeType(object value, Type type)
        {
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value)) return value;
            if (target == typeof(Guid)) return new Guid(value.ToString());
            if (target.IsEnum) return Enum.ToObject(target, Convert.ToInt32(value));
            if (target == typeof(bool) && value is string s) return s == "1" || bool.TryParse(s, out bool b) && b;
            return Convert.ChangeType(value, target);
        }

        /// <summary>The table, key and simple read-write properties of a mapped type.</summary>
        private class Map
        {
            public string Table;
            public PropertyInfo Key;
            public List<PropertyInfo> Properties;

            public string KeyWhere(object id)
            {
                return Key.Name + " = " + TSqlCommand.Literal(id);
            }

            private static readonly Dictionary<Type, Map> Maps = new Dictionary<Type, Map>();

            public static Map Of(Type type)
            {
                lock (Maps)
                {
                    if (Maps.TryGetValue(type, out Map map)) return map;
                    var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType)).ToList();
                    string table = type.GetCustomAttribute<TableAttribute>(true)?.Name ?? type.Name;
                    PropertyInfo key = properties.FirstOrDefault(p => p.GetCustomAttribute<KeyAttribute>(true) != null)
                        ?? throw new InvalidOperationException(type.Name + " has no [Key] property.");
                    return Maps[type] = new Map { Table = table, Key = key, Properties = properties };
                }
            }

            private static bool IsSimple(Type type)
            {
                Type t = Nullable.GetUnderlyingType(type) ?? type;
                return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
            }
        }
    }
}
