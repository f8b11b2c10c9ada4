// Stand-in for the Belbeto platform's query conditions (Belbeto.SqlDialect): a list of conditions written out as the
// WHERE text of an ORM query.
using System.Collections.Generic;
using System.Text;

namespace Belbeto.SqlDialect
{
    public enum ConditionOperator
    {
        Equal,
        NotEqual,
    }

    public enum FieldType
    {
        NVarchar,
    }

    public class ConditionItem
    {
        public string BeginGroup { get; set; }
        public string FieldName { get; set; }
        public ConditionOperator Operator { get; set; }
        public FieldType Value_DBType { get; set; }
        public string Value { get; set; }
        public string EndGroup { get; set; }
    }

    public class ConditionExp
    {
        public List<ConditionItem> Items { get; set; }

        /// <summary>The conditions joined by AND, values quoted.</summary>
        public string BuildSqlStr(SqlType sqlType)
        {
            var sql = new StringBuilder();
            foreach (ConditionItem item in Items ?? new List<ConditionItem>())
            {
                if (sql.Length > 0) sql.Append(" AND ");
                sql.Append(item.BeginGroup).Append(item.FieldName)
                   .Append(item.Operator == ConditionOperator.Equal ? " = " : " <> ")
                   .Append(item.Value == null ? "NULL" : "'" + item.Value.Replace("'", "''") + "'")
                   .Append(item.EndGroup);
            }
            return sql.ToString();
        }
    }
}
