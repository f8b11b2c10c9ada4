// Part of the Enterprise Library Data stand-in: the small rewrite of the T-SQL syntax that the portal code uses and
// PostgreSQL cannot parse. The T-SQL built-ins themselves (ISNULL, GETDATE, DATEDIFF, `+` on strings ...) are
// PostgreSQL functions and operators in stubs/sqlserver-compat.sql; this file only changes syntax.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class TSql
    {
        private const RegexOptions I = RegexOptions.IgnoreCase;

        /// <summary>One lexical piece: code, a string literal or a comment.</summary>
        private struct Piece
        {
            public string Text;
            public bool IsCode;
            public bool IsString;
        }

        private static List<Piece> Lex(string sql)
        {
            var pieces = new List<Piece>();
            var code = new StringBuilder();
            int i = 0;
            void FlushCode()
            {
                if (code.Length > 0) pieces.Add(new Piece { Text = code.ToString(), IsCode = true });
                code.Clear();
            }
            while (i < sql.Length)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int j = i + 1;
                    while (j < sql.Length && !(sql[j] == '\'' && (j + 1 >= sql.Length || sql[j + 1] != '\''))) j += sql[j] == '\'' ? 2 : 1;
                    // N'...' is a plain string here
                    if (code.Length > 0 && (code[code.Length - 1] == 'N' || code[code.Length - 1] == 'n') && (code.Length == 1 || !char.IsLetterOrDigit(code[code.Length - 2]) && code[code.Length - 2] != '_'))
                        code.Length--;
                    FlushCode();
                    pieces.Add(new Piece { Text = sql.Substring(i, Math.Min(j + 1, sql.Length) - i), IsString = true });
                    i = j + 1;
                }
                else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int j = sql.IndexOf('\n', i);
                    if (j < 0) j = sql.Length;
                    FlushCode();
                    pieces.Add(new Piece { Text = sql.Substring(i, j - i) });
                    i = j;
                }
                else if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int j = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    j = j < 0 ? sql.Length : j + 2;
                    FlushCode();
                    pieces.Add(new Piece { Text = sql.Substring(i, j - i) });
                    i = j;
                }
                else
                {
                    code.Append(c);
                    i++;
                }
            }
            FlushCode();
            return pieces;
        }

        /// <summary>Applies the rewrite to the code only, leaving string literals and comments as they are.</summary>
        public static string OutsideStrings(string sql, Func<string, string> rewrite)
        {
            return string.Concat(Lex(sql).Select(p => p.IsCode ? rewrite(p.Text) : p.Text));
        }

        /// <summary>The text with every string literal and comment blanked out (same length), for finding keywords and parentheses.</summary>
        private static string CodeMask(string sql)
        {
            return string.Concat(Lex(sql).Select(p => p.IsCode ? p.Text : (p.IsString ? "'" + new string(' ', Math.Max(0, p.Text.Length - 2)) + (p.Text.Length > 1 ? "'" : "") : new string(' ', p.Text.Length))));
        }

        private static readonly Regex Keyword = new Regex(@"\b(DECLARE|SET|SELECT|INSERT|UPDATE|DELETE|DROP|CREATE|TRUNCATE|WITH|UNION|ALL|EXCEPT|INTERSECT|VALUES|GO|IF)\b|[;()]", I);

        /// <summary>Splits a T-SQL batch into its statements (T-SQL needs no ';' between them).</summary>
        public static List<string> Split(string sql)
        {
            string mask = CodeMask(sql);
            var statements = new List<string>();
            int start = 0, depth = 0;
            string first = null, previous = null;
            bool hasSelect = false, hasSet = false;
            foreach (Match m in Keyword.Matches(mask))
            {
                string word = m.Value.ToUpperInvariant();
                if (word == "(") { depth++; previous = word; continue; }
                if (word == ")") { depth--; previous = word; continue; }
                if (depth > 0) continue;
                bool split = false;
                if (word == ";" || word == "GO" || word == "IF") split = true;
                else if (first == null) { }
                else if (first == "IF")
                {
                    // IF <condition> <one statement>: the statement's first word goes on as the one that rules the split
                    first = word;
                    hasSelect = word == "SELECT";
                    hasSet = word == "SET";
                    previous = word;
                    continue;
                }
                else if (word == "SELECT")
                    split = !(previous == "UNION" || previous == "ALL" || previous == "EXCEPT" || previous == "INTERSECT"
                              || !hasSelect && (first == "INSERT" || first == "WITH" || first == "CREATE"));
                else if (word == "SET")
                    split = !(first == "UPDATE" && !hasSet);
                else if (word == "DECLARE" || word == "INSERT" || word == "DROP" || word == "TRUNCATE" || word == "CREATE")
                    split = true;
                else if (word == "UPDATE" || word == "DELETE")
                    split = first != "CREATE" && !(first == "WITH" && !hasSelect);
                else if (word == "WITH")
                    split = Regex.IsMatch(mask.Substring(m.Index), @"^WITH\s+\w+\s*(\([\w\s,]*\)\s*)?AS\s*\(", I);
                if (split)
                {
                    Add(statements, sql.Substring(start, m.Index - start));
                    start = word == ";" || word == "GO" ? m.Index + m.Length : m.Index;
                    first = word == ";" || word == "GO" ? null : word;
                    hasSelect = word == "SELECT";
                    hasSet = word == "SET";
                }
                else
                {
                    if (first == null && word != ";" && word != "GO" || first == "WITH" && (word == "UPDATE" || word == "DELETE")) first = word;
                    if (word == "SELECT" || word == "VALUES") hasSelect = true;
                    if (word == "SET") hasSet = true;
                }
                previous = word;
            }
            Add(statements, sql.Substring(start));
            return statements;
        }

        private static void Add(List<string> statements, string statement)
        {
            // a comment after the statement's last code (the heading of the next one) is dropped, so that nothing the rewrite
            // appends to the statement (LIMIT n, WHERE ...) lands inside it
            statement = statement.Substring(0, CodeMask(statement).TrimEnd().Length);
            string code = CodeMask(statement).Trim();
            // a BEGIN ... END block around statements: the statements themselves
            Match begin = Regex.Match(code, @"^BEGIN\s+(?!TRAN|TRY\b|CATCH\b)", I);
            if (begin.Success)
            {
                statement = statement.TrimStart().Substring(begin.Length);
                code = code.Substring(begin.Length);
            }
            if (code.Length == 0 || Regex.IsMatch(code, @"^(SET\s+(NOCOUNT|ANSI_NULLS|QUOTED_IDENTIFIER)\b|END$)", I))
                return;
            statements.Add(statement.Trim());
        }

        /// <summary>A statement that declares or assigns T-SQL variables.</summary>
        public class VariableStatement
        {
            /// <summary>The declared variables and their types.</summary>
            public Dictionary<string, string> Declared = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public List<string> Assigned = new List<string>();
            public List<string> Values = new List<string>();
            /// <summary>The FROM ... of a SELECT @v = ... FROM ...</summary>
            public string Rest = "";
            /// <summary>The WITH ... before a SELECT @v = ...</summary>
            public string With = "";

            /// <summary>The SELECT that gives the assigned values in order, each as its variable's declared type; null when nothing is assigned.</summary>
            public string Select(IDictionary<string, string> types)
            {
                if (Values.Count == 0) return null;
                return With + "SELECT " + string.Join(", ", Values.Select((v, i) => types.TryGetValue(Assigned[i], out string type)
                    ? "CAST((" + v.Trim() + "\n) AS " + type + ")" : v.Trim() + "\n")) + Rest;
            }
        }

        public static VariableStatement Variables(string statement)
        {
            string mask = CodeMask(statement);
            var result = new VariableStatement();
            Match m = Regex.Match(mask, @"^\s*DECLARE\s+", I);
            if (m.Success)
            {
                foreach (var (from, to) in TopLevel(mask, m.Length, mask.Length, ','))
                {
                    Match d = Regex.Match(mask.Substring(from, to - from), @"^\s*@(\w+)\s+(?:AS\s+)?(\w+(?:\s*\([\w\s,]*\))?)\s*(=)?", I);
                    if (!d.Success) return null;
                    result.Declared[d.Groups[1].Value] = PgType(d.Groups[2].Value);
                    if (d.Groups[3].Success)
                    {
                        result.Assigned.Add(d.Groups[1].Value);
                        result.Values.Add(statement.Substring(from + d.Length, to - from - d.Length));
                    }
                }
            }
            else if ((m = Regex.Match(mask, @"^\s*SET\s+@(\w+)\s*=", I)).Success)
            {
                result.Assigned.Add(m.Groups[1].Value);
                result.Values.Add(statement.Substring(m.Length));
            }
            else if ((m = Regex.Match(mask, @"^\s*SELECT\s+(?=@\w+\s*=)", I)).Success
                     || Regex.IsMatch(mask, @"^\s*WITH\b", I) && (m = Regex.Match(mask, @"\bSELECT\s+(?=@\w+\s*=)", I)).Success && Depth(mask, m.Index) == 0)
            {
                result.With = statement.Substring(0, m.Index);
                int start = m.Index + m.Length, end = mask.Length;
                foreach (Match f in Regex.Matches(mask.Substring(start), @"\bFROM\b", I))
                    if (Depth(mask, start + f.Index) == 0) { end = start + f.Index; break; }
                foreach (var (a, b) in TopLevel(mask, start, end, ','))
                {
                    Match v = Regex.Match(mask.Substring(a, b - a), @"^\s*@(\w+)\s*=", I);
                    if (!v.Success) return null;
                    result.Assigned.Add(v.Groups[1].Value);
                    result.Values.Add(statement.Substring(a + v.Length, b - a - v.Length));
                }
                result.Rest = " " + statement.Substring(end);
            }
            else
                return null;
            return result;
        }

        /// <summary>IF &lt;condition&gt; &lt;statement&gt;: the condition and the statement; null for another statement.</summary>
        public static Tuple<string, string> If(string statement)
        {
            string mask = CodeMask(statement);
            Match m = Regex.Match(mask, @"^\s*IF\b", I);
            if (!m.Success) return null;
            foreach (Match k in Keyword.Matches(mask, m.Length))
                if (Regex.IsMatch(k.Value, @"^\w") && Depth(mask, k.Index) == 0)
                    return Tuple.Create(statement.Substring(m.Length, k.Index - m.Length), statement.Substring(k.Index));
            return null;
        }

        private static int Depth(string mask, int index)
        {
            int depth = 0;
            for (int i = 0; i < index; i++)
                if (mask[i] == '(') depth++;
                else if (mask[i] == ')') depth--;
            return depth;
        }

        /// <summary>The ranges between top-level separators in mask[from..to).</summary>
        private static List<(int, int)> TopLevel(string mask, int from, int to, char separator)
        {
            var ranges = new List<(int, int)>();
            int depth = 0, start = from;
            for (int i = from; i < to; i++)
            {
                if (mask[i] == '(') depth++;
                else if (mask[i] == ')') depth--;
                else if (mask[i] == separator && depth == 0)
                {
                    ranges.Add((start, i));
                    start = i + 1;
                }
            }
            ranges.Add((start, to));
            return ranges;
        }

        private static readonly (Regex, string)[] Rules =
        {
            (new Regex(@"\[([^\]]+)\]"), "$1"),
            (new Regex(@"\b\w+\.dbo\.", I), "dbo."),
            (new Regex(@"#(\w+)"), "tmp_$1"),
            (new Regex(@"\b(DATEDIFF|DATEADD|DATENAME|DATEPART)\s*\(\s*(\w+)\s*,", I), "$1('$2',"),
            (new Regex(@"^(\s*)DELETE\s+(?!FROM\b)([\w.]+)(?=\s+WHERE\b|\s*$)", I), "$1DELETE FROM $2"),
            (new Regex(@"(?<![\w.])(\d+)(ORDER|AND|OR|GROUP|UNION)\b", I), "$1 $2"),
            // ISNULL(x,0)=0 on a column of any type (a date compares with 0 as 1900-01-01, see sqlserver-compat.sql)
            (new Regex(@"\bISNULL\s*\(\s*([\w.]+)\s*,\s*0\s*\)\s*=\s*0(?![\w.])", I), "($1 IS NULL OR $1 = 0)"),
        };

        private static readonly Dictionary<string, string> Types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "DATETIME", "timestamp" }, { "DATETIME2", "timestamp" }, { "SMALLDATETIME", "timestamp" }, { "NVARCHAR", "varchar" },
            { "NCHAR", "char" }, { "NTEXT", "text" }, { "BIT", "int" }, { "UNIQUEIDENTIFIER", "varchar" }, { "MONEY", "numeric(19,4)" },
            { "FLOAT", "float8" }, { "TINYINT", "smallint" },
        };

        /// <summary>Translates one T-SQL statement into PostgreSQL.</summary>
        public static string Translate(string statement)
        {
            string sql = OutsideStrings(statement, code =>
            {
                foreach (var (regex, replacement) in Rules)
                    code = regex.Replace(code, replacement);
                return code;
            });
            sql = Regex.Replace(sql, @"\bAS\s+'([^']*)'", m => Regex.IsMatch(m.Groups[1].Value, @"^[A-Za-z_]\w*$") ? "AS " + m.Groups[1].Value : "AS \"" + m.Groups[1].Value + "\"", I);
            // a bare column alias that PostgreSQL reads as a keyword: MONTH(SIGNDATE) MONTH, '2024' Year -> ... AS MONTH
            foreach (Match m in Regex.Matches(CodeMask(sql), @"[)'](?=\s+(YEAR|MONTH|DAY|HOUR|MINUTE|SECOND)\b\s*(,|FROM\b|$))", I).Cast<Match>().Reverse())
                sql = sql.Insert(m.Index + 1, " AS");
            sql = Convert(sql);
            sql = ForXmlPath(sql);
            sql = OrderByNulls(sql);
            sql = Top(sql);
            sql = SelectInto(sql);
            sql = UpdateFrom(sql);
            return sql;
        }

        /// <summary>[WITH ...] UPDATE a SET a.x = ... FROM t a JOIN ... WHERE w as [WITH ...] UPDATE t AS tsql_target SET x = ... FROM t a JOIN ...
        /// WHERE tsql_target.ctid = a.ctid AND (w): the FROM stays whole and names the updated row by its alias.</summary>
        private static string UpdateFrom(string sql)
        {
            string mask = CodeMask(sql);
            Match m = Regex.Match(mask, @"\bUPDATE\s+([\w.]+)\s+SET\b", I);
            if (!m.Success || Depth(mask, m.Index) != 0) return sql;
            Match from = Regex.Matches(mask, @"\bFROM\b", I).Cast<Match>().FirstOrDefault(f => f.Index > m.Index + m.Length && Depth(mask, f.Index) == 0);
            if (from == null) return sql;
            string alias = m.Groups[1].Value;
            Match where = Regex.Matches(mask, @"\bWHERE\b", I).Cast<Match>().FirstOrDefault(w => w.Index > from.Index && Depth(mask, w.Index) == 0);
            int fromEnd = where?.Index ?? mask.Length;
            string fromList = mask.Substring(from.Index + from.Length, fromEnd - from.Index - from.Length);
            Match table = Regex.Match(fromList, @"(?:^|\bJOIN|,)\s*([\w.]+)\s+(?:AS\s+)?" + Regex.Escape(alias) + @"\b", I);
            string tableName = table.Success ? table.Groups[1].Value : alias;
            string sets = Regex.Replace(sql.Substring(m.Index + m.Length, from.Index - m.Index - m.Length),
                @"(^|,)(\s*)" + Regex.Escape(alias) + @"\.(\w+\s*=)", "$1$2$3", I);
            string condition = "tsql_target.ctid = " + alias + ".ctid" + (where == null ? "" : " AND (" + sql.Substring(where.Index + where.Length).Trim() + ")");
            return sql.Substring(0, m.Index) + "UPDATE " + tableName + " AS tsql_target SET" + sets + "FROM" + sql.Substring(from.Index + from.Length, fromEnd - from.Index - from.Length)
                + " WHERE " + condition;
        }

        /// <summary>CONVERT(type, value[, style]) as a CAST, through tsql_convert for a style.</summary>
        private static string Convert(string sql)
        {
            while (true)
            {
                string mask = CodeMask(sql);
                Match m = Regex.Match(mask, @"\bCONVERT\s*\(", I);
                if (!m.Success) return sql;
                int open = m.Index + m.Length - 1, close = Close(mask, open);
                var args = TopLevel(mask, open + 1, close, ',').Select(r => sql.Substring(r.Item1, r.Item2 - r.Item1).Trim()).ToList();
                string type = PgType(args[0]);
                string value = args.Count > 2 ? "tsql_convert(" + args[1] + ", " + args[2] + ")"
                    : Regex.IsMatch(type, "^(date|timestamp)$", I) ? "tsql_todate(" + args[1] + ")" : args[1];
                sql = sql.Substring(0, m.Index) + "CAST(" + value + " AS " + type + ")" + sql.Substring(close + 1);
            }
        }

        private static string PgType(string type)
        {
            Match m = Regex.Match(type, @"^(\w+)\s*(\(\s*(\w+)\s*(,\s*\d+\s*)?\))?$");
            if (!m.Success) return type;
            if (m.Groups[3].Value.Equals("MAX", StringComparison.OrdinalIgnoreCase)) return "text";
            return (Types.TryGetValue(m.Groups[1].Value, out string t) ? t : m.Groups[1].Value) + m.Groups[2].Value;
        }

        private static int Close(string mask, int open)
        {
            int depth = 0;
            for (int i = open; i < mask.Length; i++)
            {
                if (mask[i] == '(') depth++;
                else if (mask[i] == ')' && --depth == 0) return i;
            }
            return mask.Length - 1;
        }

        /// <summary>(SELECT x FROM ... FOR XML PATH('')) as (SELECT string_agg(CAST(x AS text), '') FROM ...): the rows' values run
        /// together into one string (the STUFF(..., 1, n, '') around it, which cuts off the first separator, is in sqlserver-compat.sql).</summary>
        private static string ForXmlPath(string sql)
        {
            while (true)
            {
                string mask = CodeMask(sql);
                Match x = Regex.Match(mask, @"\s*\bFOR\s+XML\s+PATH\s*\(\s*'\s*'\s*\)", I);
                if (!x.Success) return sql;
                // the subquery that ends with it: the innermost (SELECT before it whose parenthesis closes after it
                Match m = Regex.Matches(mask.Substring(0, x.Index), @"\(\s*SELECT\s+", I).Cast<Match>().LastOrDefault(s => Close(mask, s.Index) > x.Index);
                if (m == null) return sql;
                int start = m.Index + m.Length, depth = Depth(mask, start);
                Match from = Regex.Matches(mask.Substring(0, x.Index), @"\bFROM\b", I).Cast<Match>().FirstOrDefault(f => f.Index > start && Depth(mask, f.Index) == depth);
                if (from == null) return sql;
                sql = sql.Substring(0, start) + "string_agg(CAST(" + sql.Substring(start, from.Index - start).Trim() + " AS text), '') "
                    + sql.Substring(from.Index, x.Index - from.Index) + sql.Substring(x.Index + x.Length);
            }
        }

        /// <summary>Every ORDER BY item sorts NULLs as SQL Server does, lowest: NULLS FIRST ascending, NULLS LAST descending.</summary>
        private static string OrderByNulls(string sql)
        {
            // from the last ORDER BY back, so that an ORDER BY inside another one's list is done first and its positions hold
            foreach (Match m in Regex.Matches(CodeMask(sql), @"\bORDER\s+BY\b", I).Cast<Match>().Reverse())
            {
                string mask = CodeMask(sql);
                foreach (var (from, to) in TopLevel(mask, m.Index + m.Length, SelectEnd(mask, m.Index), ',').AsEnumerable().Reverse())
                {
                    string item = mask.Substring(from, to - from).TrimEnd();
                    sql = sql.Insert(from + item.Length, Regex.IsMatch(item, @"\bDESC$", I) ? " NULLS LAST" : " NULLS FIRST");
                }
            }
            return sql;
        }

        /// <summary>SELECT [DISTINCT] TOP n ... as ... LIMIT n at the end of that SELECT; TOP n PERCENT as no limit.</summary>
        private static string Top(string sql)
        {
            while (true)
            {
                string mask = CodeMask(sql);
                Match m = Regex.Match(mask, @"\bSELECT\s+(DISTINCT\s+)?(TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))(\s+PERCENT)?\s*)", I);
                if (!m.Success) return sql;
                Group top = m.Groups[2];
                string n = m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
                int end = SelectEnd(mask, top.Index);
                string limit = m.Groups[5].Success ? "" : " LIMIT " + n;
                sql = sql.Substring(0, top.Index) + sql.Substring(top.Index + top.Length, end - top.Index - top.Length).TrimEnd() + limit + sql.Substring(end);
            }
        }

        /// <summary>Where the SELECT around mask[from] ends: at the parenthesis that closes it, its ';' or the end.</summary>
        private static int SelectEnd(string mask, int from)
        {
            int depth = 0;
            for (int i = from; i < mask.Length; i++)
            {
                if (mask[i] == '(') depth++;
                else if (mask[i] == ')' && --depth < 0 || mask[i] == ';' && depth == 0) return i;
            }
            return mask.Length;
        }

        /// <summary>SELECT ... INTO t FROM ... as CREATE [TEMP] TABLE t AS SELECT ... FROM ...</summary>
        private static string SelectInto(string sql)
        {
            string mask = CodeMask(sql);
            if (!Regex.IsMatch(mask, @"^\s*SELECT\b", I)) return sql;
            foreach (Match m in Regex.Matches(mask, @"\bINTO\s+([\w.]+)\s*", I))
            {
                if (Depth(mask, m.Index) != 0) continue;
                string table = m.Groups[1].Value;
                string create = table.StartsWith("tmp_") ? "CREATE TEMP TABLE " : "CREATE TABLE ";
                return create + table + " AS " + sql.Substring(0, m.Index) + sql.Substring(m.Index + m.Length);
            }
            return sql;
        }
    }
}
