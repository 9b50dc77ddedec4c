// Stand-in for SQL Server for this project: a small TDS 7.4 server over SQLite.
// This file is the SQLite side: the schema script, the little T-SQL translation the project
// needs, the Chinese_PRC_CI_AI collation, and results typed as SQL Server would type them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    class Result
    {
        public string Error;
        public int Affected;
        public string[] Names;
        public char[] Types;
        public List<object[]> Rows;
    }

    /// <summary>
    /// Ignores case, accents, kana type and width as a CI_AI collation does, but orders strings by
    /// the invariant culture rather than by the Chinese PRC sort order SQL Server uses.
    /// </summary>
    [SqliteFunction(Name = "Chinese_PRC_CI_AI", FuncType = FunctionType.Collation)]
    public class ChineseCollation : SqliteFunction
    {
        public override int Compare(string x, string y)
        {
            return CultureInfo.InvariantCulture.CompareInfo.Compare(x, y,
                CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth);
        }
    }

    static class Database
    {
        const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        static readonly object gate = new object();
        static readonly string[] isoFormats = { "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm", "yyyy-MM-dd" };
        static SqliteConnection connection;

        public static void Open(string file, string schema)
        {
            SqliteFunction.RegisterFunction(typeof(ChineseCollation));
            bool create = !File.Exists(file);
            connection = new SqliteConnection("Data Source=" + file + ";Version=3");
            connection.Open();
            if (!create) return;
            try
            {
                string script = File.ReadAllText(schema, Encoding.UTF8);
                foreach (string statement in Regex.Split(script, @"^\s*GO\s*$", Options | RegexOptions.Multiline))
                {
                    if (statement.Trim().Length == 0) continue;
                    using (SqliteCommand command = new SqliteCommand(Translate(statement), connection))
                        command.ExecuteNonQuery();
                }
            }
            catch
            {
                connection.Close();
                File.Delete(file);
                throw;
            }
        }

        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"(\bN)?'((?:[^']|'')*)'", m => Literal(m.Groups[2].Value));
            if (Regex.IsMatch(sql, @"^(\s*--[^\n]*\n)*\s*create\s+table\b", Options))
            {
                sql = Regex.Replace(sql, @"\bint\s+identity\s*\(\s*\d+\s*,\s*\d+\s*\)\s*primary\s+key\b", "INTEGER PRIMARY KEY AUTOINCREMENT", Options);
                sql = Regex.Replace(sql, @"\b(n?varchar)\s*\(\s*max\s*\)", "$1", Options);
                sql = Regex.Replace(sql, @"\b(nvarchar\s*\(\s*\d+\s*\)|nvarchar\b|nchar\s*\(\s*\d+\s*\)|ntext\b)", "$1 COLLATE Chinese_PRC_CI_AI", Options);
            }
            // Only a TOP n or TOP (n) at the very start of a SELECT becomes LIMIT; SQL Server also
            // accepts TOP in subqueries, with PERCENT or with a variable, and those are left as
            // written here.
            Match top = Regex.Match(sql, @"^(\s*select\s+)top\s*(?:\(\s*(\d+)\s*\)|(\d+)\b)", Options);
            if (top.Success)
                sql = top.Groups[1].Value + sql.Substring(top.Length).TrimEnd(' ', ';', '\t', '\r', '\n') + " LIMIT " + top.Groups[2].Value + top.Groups[3].Value;
            return sql;
        }

        // A quoted literal holding a date and a time (as DateTime.Now prints it) becomes ISO text.
        static string Literal(string quoted)
        {
            string text = quoted.Replace("''", "'");
            DateTime date;
            if (Regex.IsMatch(text, @"\d[/.-]\d+[/.-]\d") && Regex.IsMatch(text, @"\d:\d\d")
                && (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)))
                return "'" + Iso(date) + "'";
            return "'" + quoted + "'";
        }

        static string Iso(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static Result Execute(string sql, List<KeyValuePair<string, object>> parameters)
        {
            Result result = new Result();
            // One lock runs every query of every connection in turn, where SQL Server runs
            // sessions side by side.
            lock (gate)
            {
                try
                {
                    using (SqliteCommand command = new SqliteCommand(Translate(sql), connection))
                    {
                        foreach (KeyValuePair<string, object> p in parameters)
                        {
                            object value = p.Value is DateTime ? Iso((DateTime)p.Value) : p.Value ?? DBNull.Value;
                            command.Parameters.Add(new SqliteParameter(p.Key, value));
                        }
                        using (SqliteDataReader reader = command.ExecuteReader())
                        {
                            if (reader.FieldCount == 0)
                            {
                                result.Affected = reader.RecordsAffected;
                                return result;
                            }
                            // Only the first result set is read, where SQL Server sends every
                            // result set of a batch.
                            Materialize(reader, result);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure becomes one message text with line breaks flattened; no SQL
                    // Server error number or state is kept.
                    result = new Result { Error = e.Message.Replace("\r", "").Replace("\n", ": ") };
                }
            }
            return result;
        }

        static void Materialize(SqliteDataReader reader, Result result)
        {
            int n = reader.FieldCount;
            result.Names = new string[n];
            result.Types = new char[n];
            result.Rows = new List<object[]>();
            for (int i = 0; i < n; i++)
            {
                result.Names[i] = reader.GetName(i);
                result.Types[i] = DeclaredType(reader, i);
            }
            while (reader.Read())
            {
                object[] row = new object[n];
                for (int i = 0; i < n; i++) row[i] = RawValue(reader, i);
                result.Rows.Add(row);
            }
            for (int i = 0; i < n; i++)
            {
                if (result.Types[i] == '?') result.Types[i] = RuntimeType(result.Rows, i);
                foreach (object[] row in result.Rows) row[i] = Convert(row[i], result.Types[i]);
            }
        }

        static char DeclaredType(SqliteDataReader reader, int i)
        {
            string name;
            try { name = (reader.GetDataTypeName(i) ?? "").ToLowerInvariant(); }
            catch { return '?'; }
            if (name.Contains("int")) return 'i';
            if (name.Contains("date") || name.Contains("time")) return 'd';
            if (name.Contains("char") || name.Contains("text") || name.Contains("clob")) return 's';
            return '?';
        }

        static char RuntimeType(List<object[]> rows, int i)
        {
            foreach (object[] row in rows)
            {
                object v = row[i];
                if (v == null || v is DBNull) continue;
                if (v is long || v is int || v is short || v is byte || v is bool) return 'i';
                if (v is DateTime) return 'd';
                return 's';
            }
            // A column whose values are all null is typed as int, where SQL Server types it by its
            // expression.
            return 'i';
        }

        // Mono.Data.Sqlite converts by the declared type and may throw on odd values: fall back to text.
        static object RawValue(SqliteDataReader reader, int i)
        {
            try { return reader.GetValue(i); }
            catch
            {
                try { return reader.GetString(i); }
                catch { return null; }
            }
        }

        static object Convert(object v, char type)
        {
            if (v == null || v is DBNull) return null;
            if (type == 'i')
            {
                if (v is DateTime) return null;
                if (v is string)
                {
                    long parsed;
                    return long.TryParse((string)v, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed) ? (object)(int)parsed : null;
                }
                return (int)System.Convert.ToInt64(v, CultureInfo.InvariantCulture);
            }
            if (type == 'd')
            {
                if (v is DateTime) return v;
                string text = System.Convert.ToString(v, CultureInfo.InvariantCulture);
                DateTime date;
                if (DateTime.TryParseExact(text, isoFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                    || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    return date;
                return null;
            }
            if (v is DateTime) return Iso((DateTime)v);
            if (v is byte[]) return Encoding.UTF8.GetString((byte[])v);
            return System.Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }
}
