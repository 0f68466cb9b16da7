// Stands in for SQL Server, which can't be installed here: the tables and table types of a schema
// script kept in memory, and the statement shapes that the plug-in's database operations build
// (the column query on sys.table_types, INSERT ... SELECT FROM @rows, and SELECT, UPDATE and DELETE
// joined to @rows). Text values are converted to the declared column types, as SQL Server does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public class Column
    {
        public string Name;
        public string Type;
        public int Length;
        public int Precision;
        public int Scale;
        public bool NotNull;
        public bool PrimaryKey;
    }

    public class Table
    {
        public string Schema;
        public string Name;
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();

        public int IndexOf(string column)
        {
            int index = Columns.FindIndex(c => c.Name.Equals(column, StringComparison.OrdinalIgnoreCase));
            if (index < 0) throw new SqlError(207, "Invalid column name '" + column + "'.");
            return index;
        }
    }

    /// <summary>A table-valued parameter as it arrived: its type's name and rows of text.</summary>
    public class TableValue
    {
        public string Schema;
        public string TypeName;
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>A result set (Columns and Rows) or, for a change, its command code and row count.</summary>
    public class Result
    {
        public List<Column> Columns;
        public List<object[]> Rows;
        public ushort Command;
        public int Count;
    }

    public class SqlError : Exception
    {
        public SqlError(int number, string message) : base(message) { Number = number; }
        public int Number { get; }
    }

    public class Database
    {
        private const string Join = @"FROM (\S+) (\w+) INNER JOIN (@\w+) (\w+) ON (\S+) = (\S+)$";
        private readonly Dictionary<string, Table> _tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Table> _types = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads the CREATE TABLE and CREATE TYPE ... AS TABLE statements of a script.</summary>
        public Database(string script)
        {
            foreach (string batch in Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                Match create = Regex.Match(batch, @"CREATE\s+(TABLE|TYPE)\s+(\S+?)(?:\s+AS\s+TABLE)?\s*\((.*)\)", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                if (!create.Success) continue;
                string[] name = Name(create.Groups[2].Value).Split('.');
                Table table = new Table { Schema = name[0], Name = name[1] };
                foreach (Match c in Regex.Matches(create.Groups[3].Value, @"^\s*\[?(\w+)\]?\s+(\w+)(?:\s*\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?([^,\r\n]*)", RegexOptions.Multiline))
                {
                    string type = c.Groups[2].Value.ToUpperInvariant();
                    string rest = c.Groups[5].Value.ToUpperInvariant();
                    // MAX or a missing size gives 4000 here. So nvarchar(max) text over 4000
                    // characters fails with 8152, although SQL Server lets nvarchar(max) hold up
                    // to 2 GB. A column declared nvarchar with no length gets 4000 here but a
                    // length of 1 in SQL Server.
                    int size = c.Groups[3].Success && c.Groups[3].Value.ToUpperInvariant() != "MAX" ? int.Parse(c.Groups[3].Value) : (type == "DECIMAL" ? 18 : 4000);
                    table.Columns.Add(new Column
                    {
                        Name = c.Groups[1].Value, Type = type, Length = size, Precision = size,
                        Scale = c.Groups[4].Success ? int.Parse(c.Groups[4].Value) : 0,
                        NotNull = rest.Contains("NOT NULL"), PrimaryKey = rest.Contains("PRIMARY KEY")
                    });
                }
                (create.Groups[1].Value.ToUpperInvariant() == "TABLE" ? _tables : _types)[table.Schema + "." + table.Name] = table;
            }
        }

        public Result Execute(string sql, Dictionary<string, object> parameters)
        {
            string text = Regex.Replace(sql.Trim(), @"\s+", " ");
            Match m;
            // Any statement that mentions sys.table_types gets the named type's column names,
            // whatever else it asks for; SQL Server runs the query as written.
            if (text.Contains("sys.table_types", StringComparison.OrdinalIgnoreCase))
            {
                Table type;
                _types.TryGetValue(parameters["@schemaName"] + "." + parameters["@tableTypeName"], out type);
                List<object[]> names = type == null ? new List<object[]>() : type.Columns.Select(c => new object[] { c.Name }).ToList();
                return new Result { Columns = new List<Column> { new Column { Name = "ColumnName", Type = "NVARCHAR", Length = 128 } }, Rows = names };
            }
            if ((m = Regex.Match(text, @"^INSERT INTO (\S+) \((.*?)\) SELECT (.*?) FROM (@\w+)$", RegexOptions.IgnoreCase)).Success)
            {
                return Insert(FindTable(m.Groups[1].Value), Names(m.Groups[2].Value), Names(m.Groups[3].Value), Rows(parameters, m.Groups[4].Value));
            }
            if ((m = Regex.Match(text, @"^SELECT (.*?) " + Join, RegexOptions.IgnoreCase)).Success)
            {
                Table table = FindTable(m.Groups[2].Value);
                List<int> selected = Names(m.Groups[1].Value).Select(table.IndexOf).ToList();
                return new Result
                {
                    Columns = selected.Select(i => table.Columns[i]).ToList(),
                    Rows = Joined(table, m, 2, parameters).Select(pair => selected.Select(i => pair.Key[i]).ToArray()).ToList()
                };
            }
            if ((m = Regex.Match(text, @"^UPDATE (\w+) SET (.*?) " + Join, RegexOptions.IgnoreCase)).Success)
            {
                Table table = FindTable(m.Groups[3].Value);
                List<string[]> assignments = m.Groups[2].Value.Split(',').Select(a => a.Split('=').Select(Name).ToArray()).ToList();
                List<KeyValuePair<object[], Dictionary<string, string>>> pairs = Joined(table, m, 3, parameters);
                foreach (KeyValuePair<object[], Dictionary<string, string>> pair in pairs)
                {
                    foreach (string[] assignment in assignments)
                    {
                        int column = table.IndexOf(assignment[0]);
                        pair.Key[column] = Convert(pair.Value[assignment[1]], table.Columns[column]);
                    }
                }
                return new Result { Command = 0xC5, Count = pairs.Count };
            }
            if ((m = Regex.Match(text, @"^DELETE (\w+) " + Join, RegexOptions.IgnoreCase)).Success)
            {
                Table table = FindTable(m.Groups[2].Value);
                HashSet<object[]> doomed = new HashSet<object[]>(Joined(table, m, 2, parameters).Select(pair => pair.Key));
                table.Rows.RemoveAll(doomed.Contains);
                return new Result { Command = 0xC4, Count = doomed.Count };
            }
            throw new SqlError(102, "Incorrect syntax: the stand-in does not know the statement '" + text + "'.");
        }

        private static Result Insert(Table table, List<string> targets, List<string> sources, List<Dictionary<string, string>> rows)
        {
            List<object[]> added = new List<object[]>();
            foreach (Dictionary<string, string> source in rows)
            {
                // Columns missing from the INSERT list stay null here without the NOT NULL check,
                // whereas SQL Server fills their default or raises error 515.
                object[] row = new object[table.Columns.Count];
                for (int i = 0; i < targets.Count; i++)
                {
                    int column = table.IndexOf(targets[i]);
                    row[column] = Convert(source[sources[i]], table.Columns[column]);
                }
                added.Add(row);
            }
            int key = table.Columns.FindIndex(c => c.PrimaryKey);
            if (key >= 0)
            {
                HashSet<object> keys = new HashSet<object>(table.Rows.Select(r => r[key]));
                foreach (object[] row in added.Where(row => !keys.Add(row[key])))
                {
                    throw new SqlError(2627, "Violation of PRIMARY KEY constraint 'PK_" + table.Name + "'. Cannot insert duplicate key in object '"
                        + table.Schema + "." + table.Name + "'. The duplicate key value is (" + row[key] + ").");
                }
            }
            table.Rows.AddRange(added);
            return new Result { Command = 0xC3, Count = added.Count };
        }

        /// <summary>The table's rows paired with the @rows rows that the ON clause matches; groups from first: table, alias, parameter, alias, left, right.</summary>
        private List<KeyValuePair<object[], Dictionary<string, string>>> Joined(Table table, Match m, int first, Dictionary<string, object> parameters)
        {
            List<Dictionary<string, string>> rows = Rows(parameters, m.Groups[first + 2].Value);
            bool tableOnLeft = m.Groups[first + 4].Value.StartsWith(m.Groups[first + 1].Value + ".");
            int column = table.IndexOf(Name(m.Groups[tableOnLeft ? first + 4 : first + 5].Value));
            string source = Name(m.Groups[tableOnLeft ? first + 5 : first + 4].Value);
            List<KeyValuePair<object, Dictionary<string, string>>> keys = rows.Select(r => new KeyValuePair<object, Dictionary<string, string>>(Convert(r[source], table.Columns[column]), r)).ToList();
            return table.Rows.SelectMany(row => keys.Where(k => Equals(k.Key, row[column])).Select(k => new KeyValuePair<object[], Dictionary<string, string>>(row, k.Value))).ToList();
        }

        /// <summary>A table-valued parameter's rows by column name; its columns map by position to the table type's.</summary>
        private List<Dictionary<string, string>> Rows(Dictionary<string, object> parameters, string name)
        {
            TableValue value = (TableValue)parameters[name];
            Table type;
            if (!_types.TryGetValue(value.Schema + "." + value.TypeName, out type))
            {
                throw new SqlError(2715, "Cannot find data type " + value.Schema + "." + value.TypeName + ".");
            }
            return value.Rows.Select(row => Enumerable.Range(0, row.Length)
                .ToDictionary(i => type.Columns[i].Name, i => (string)row[i], StringComparer.OrdinalIgnoreCase)).ToList();
        }

        private Table FindTable(string name)
        {
            Table table;
            if (!_tables.TryGetValue(Name(name), out table)) throw new SqlError(208, "Invalid object name '" + name + "'.");
            return table;
        }

        private static List<string> Names(string list)
        {
            return list.Split(',').Select(Name).ToList();
        }

        /// <summary>"a.[Id]" gives Id, "[Forms2022].[3921]" gives Forms2022.3921.</summary>
        private static string Name(string text)
        {
            string name = text.Trim().Replace("[", "").Replace("]", "");
            return Regex.IsMatch(name, @"^[a-z]\.", RegexOptions.IgnoreCase) ? name.Substring(2) : name;
        }

        private static object Convert(string text, Column column)
        {
            if (text == null)
            {
                if (column.NotNull) throw new SqlError(515, "Cannot insert the value NULL into column '" + column.Name + "'.");
                return null;
            }
            try
            {
                switch (column.Type)
                {
                    case "BIGINT": return long.Parse(text, CultureInfo.InvariantCulture);
                    case "BIT": return text == "1" || (text != "0" && bool.Parse(text));
                    case "DATETIME": return DateTime.Parse(text, CultureInfo.InvariantCulture);
                    // Precision is never checked: a value with more integer digits than precision
                    // minus scale is stored here, where SQL Server raises arithmetic overflow
                    // error 8115.
                    case "DECIMAL": return Math.Round(decimal.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), column.Scale);
                }
            }
            catch (FormatException)
            {
                throw new SqlError(8114, "Error converting data type nvarchar to " + column.Type.ToLowerInvariant() + ".");
            }
            if (text.Length > column.Length) throw new SqlError(8152, "String or binary data would be truncated in column '" + column.Name + "'.");
            return text;
        }
    }
}
