/*
 * Turns hosts into one row per host and finding, and answers SQL over those rows with SQLite. Each
 * query method builds a fresh in-memory database through openDatabase, which creates queryTable
 * from the reflected columns and inserts every item. It then reads the result and closes the
 * database, so nothing carries over between calls. readColumn backs the methods that return items,
 * literals or ids from one named result column. The regex helpers cut a query text into its first
 * selected column, its WHERE condition and its tail.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace DrateZa.Database
{
    /// <summary>
    /// The SQL behind the Word templates and the SQLite export. Every query runs on an in-memory
    /// database holding exactly the items it is given, in table queryTable: id, then one column per
    /// text or number property of Host, then of Vulnerability (a name shared with Host once).
    /// </summary>
    public class SqliteDatabaseHandler
    {
        // Column types of the properties that become columns: text and numbers.
        private static readonly Dictionary<Type, string> columnTypes = new Dictionary<Type, string>() { { typeof(string), "TEXT" }, { typeof(int), "INTEGER" }, { typeof(decimal), "REAL" } };
        /// <summary>
        /// Static fields initialise in textual order, so columnTypes exists before isColumn runs
        /// here, and hostColumns is filled before the next line reads it.
        /// </summary>
        private static readonly List<PropertyInfo> hostColumns = typeof(Host).GetProperties().Where(isColumn).ToList();
        /// <summary>
        /// A Vulnerability property named like a Host column is left out, so that column is filled
        /// from the Host alone.
        /// </summary>
        private static readonly List<PropertyInfo> vulnerabilityColumns = typeof(Vulnerability).GetProperties().Where(p => isColumn(p) && !hostColumns.Any(h => h.Name == p.Name)).ToList();

        // The clauses that end a WHERE condition and start a query's tail.
        private const string tailPattern = @"\b(GROUP\s+BY|ORDER\s+BY|LIMIT)\b";

        /// <summary>
        /// One item per host and finding, or one for a host without findings; ids count from 1.
        /// </summary>
        public List<HostVulnerabilityItem> CreateHostVulnerabilityItems(IEnumerable<Host> hosts)
        {
            // Each id is the list's size plus one at the moment of adding, so ids run from 1 to n
            // across all hosts in input order. Host A with two findings, then host B with none,
            // gives 1 and 2 for A and 3 for B.
            List<HostVulnerabilityItem> items = new List<HostVulnerabilityItem>();
            foreach (Host host in hosts)
            {
                if (host.Vulnerabilities.Count == 0)
                {
                    items.Add(new HostVulnerabilityItem() { id = items.Count + 1, Host = host });
                }
                foreach (Vulnerability vulnerability in host.Vulnerabilities)
                {
                    items.Add(new HostVulnerabilityItem() { id = items.Count + 1, Host = host, Vulnerability = vulnerability });
                }
            }
            return items;
        }

        /// <summary>
        /// Writes the items as queryTable into a new database file, replacing an existing file.
        /// </summary>
        public void WriteDatabaseFile(string filePath, List<HostVulnerabilityItem> items)
        {
            // Opening an existing file would keep its tables, and creating queryTable again would
            // then fail.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            // openDatabase has already created, filled and committed the table, so disposing the
            // returned connection only closes the file.
            using (openDatabase(filePath, items))
            {
            }
        }

        /// <summary>
        /// The query must return a column named id. Each id is mapped back to the given item, so
        /// the result follows the query's filter and row order.
        /// </summary>
        public List<HostVulnerabilityItem> GetHostVulnerabilityItems(string sql, List<HostVulnerabilityItem> items)
        {
            Dictionary<int, HostVulnerabilityItem> itemsById = items.ToDictionary(i => i.id);
            return readColumn(sql, "id", items).Select(id => itemsById[Convert.ToInt32(id)]).ToList();
        }

        public DataTable GetSqlQueryResults(string sql, List<HostVulnerabilityItem> items)
        {
            DataTable table = new DataTable();
            using (SQLiteConnection connection = openDatabase(":memory:", items))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, connection))
            {
                adapter.Fill(table);
            }
            return table;
        }

        public string ReadOne(string sql, List<HostVulnerabilityItem> items)
        {
            DataTable table = GetSqlQueryResults(sql, items);
            // No rows give an empty string; otherwise the result is the first row's first column
            // as text.
            return table.Rows.Count == 0 ? string.Empty : table.Rows[0][0].ToString();
        }

        /// <summary>
        /// The first selected column, and the query's WHERE condition (up to GROUP BY, ORDER BY or
        /// LIMIT) or "" without WHERE.
        /// </summary>
        public void GetColumnNameFromQuery(string sql, out string columnName, out string whereClause)
        {
            // The lazy group stops at the first comma or FROM: "SELECT DISTINCT Host_ip, Port FROM
            // queryTable" yields "Host_ip". Without a match the value is empty.
            columnName = Regex.Match(sql, @"^\s*SELECT\s+(?:DISTINCT\s+|ALL\s+)?(.+?)\s*(?:,|\bFROM\b)", RegexOptions.IgnoreCase | RegexOptions.Singleline).Groups[1].Value;
            // The condition runs lazily up to the first tail clause or the end: "... WHERE Port =
            // 80 ORDER BY Port" yields "Port = 80" after trimming.
            Match where = Regex.Match(sql, @"\bWHERE\b(.*?)(?=" + tailPattern + "|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            whereClause = where.Success ? where.Groups[1].Value.Trim() : string.Empty;
        }

        public List<string> GetRepeatingWhereClauseHost(string sql, string columnName, List<HostVulnerabilityItem> items)
        {
            return readColumn(sql, columnName, items).Select(toSqlLiteral).ToList();
        }

        public List<string> GetRepeatingWhereClauseVulnerability(string sql, string columnName, List<HostVulnerabilityItem> items)
        {
            // Returns the id of each result row as invariant text, so the query must select id.
            return readColumn(sql, "id", items).Select(id => Convert.ToString(id, CultureInfo.InvariantCulture)).ToList();
        }

        public void GetSqlQueryTail(string sql, out string tail)
        {
            Match match = Regex.Match(sql, tailPattern, RegexOptions.IgnoreCase);
            // Keeps everything from the first tail clause on: "... WHERE Port = 80 ORDER BY Port
            // LIMIT 5" gives "ORDER BY Port LIMIT 5". With no tail clause the result is an empty
            // string.
            tail = match.Success ? sql.Substring(match.Index).Trim() : string.Empty;
        }

        private static bool isColumn(PropertyInfo property)
        {
            return columnTypes.ContainsKey(property.PropertyType);
        }

        private static string toSqlLiteral(object value)
        {
            if (value is string)
            {
                // Quotes are doubled, so O'Neil becomes 'O''Neil'. Numbers use the invariant
                // culture, so 7.5 keeps its point, and any other value becomes NULL.
                return "'" + ((string)value).Replace("'", "''") + "'";
            }
            if (value is IFormattable)
            {
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            }
            return "NULL";
        }

        private static List<object> readColumn(string sql, string columnName, List<HostVulnerabilityItem> items)
        {
            List<object> values = new List<object>();
            using (SQLiteConnection connection = openDatabase(":memory:", items))
            using (SQLiteCommand command = new SQLiteCommand(sql, connection))
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                // The name must be one of the result's columns. The values are copied out before
                // the reader and the in-memory database are disposed.
                int ordinal = reader.GetOrdinal(columnName);
                while (reader.Read())
                {
                    values.Add(reader.GetValue(ordinal));
                }
            }
            return values;
        }

        /// <summary>
        /// Opens the database, creates queryTable and inserts the items (values as parameters).
        /// </summary>
        private static SQLiteConnection openDatabase(string dataSource, List<HostVulnerabilityItem> items)
        {
            // Host columns come first, and the insert loop relies on this order to tell Host
            // values from finding values by index.
            List<PropertyInfo> columns = hostColumns.Concat(vulnerabilityColumns).ToList();
            // ":memory:" gives a database private to this connection, which is gone once the
            // connection closes; any other value names a file.
            SQLiteConnection connection = new SQLiteConnection(new SQLiteConnectionStringBuilder() { DataSource = dataSource }.ToString());
            connection.Open();
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                using (SQLiteCommand create = new SQLiteCommand("CREATE TABLE queryTable (id INTEGER PRIMARY KEY, " +
                    string.Join(", ", columns.Select(c => c.Name + " " + columnTypes[c.PropertyType])) + ")", connection, transaction))
                {
                    create.ExecuteNonQuery();
                }
                using (SQLiteCommand insert = new SQLiteCommand("INSERT INTO queryTable (id, " + string.Join(", ", columns.Select(c => c.Name)) +
                    ") VALUES (@id, " + string.Join(", ", columns.Select(c => "@" + c.Name)) + ")", connection, transaction))
                {
                    SQLiteParameter id = new SQLiteParameter("@id");
                    List<SQLiteParameter> parameters = columns.Select(c => new SQLiteParameter("@" + c.Name)).ToList();
                    insert.Parameters.Add(id);
                    insert.Parameters.AddRange(parameters.ToArray());
                    foreach (HostVulnerabilityItem item in items)
                    {
                        id.Value = item.id;
                        for (int i = 0; i < columns.Count; i++)
                        {
                            // Indices below hostColumns.Count read from the Host and the rest from
                            // the finding. The finding is null for a host without findings, so its
                            // columns get NULL.
                            object owner = i < hostColumns.Count ? (object)item.Host : item.Vulnerability;
                            object value = owner == null ? null : columns[i].GetValue(owner);
                            // Decimals go in as doubles for the REAL columns (7.5m becomes 7.5),
                            // and a null becomes DBNull.Value.
                            parameters[i].Value = value is decimal ? Convert.ToDouble(value) : value ?? DBNull.Value;
                        }
                        insert.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
            // The connection is returned open. The caller must dispose it, and an in-memory table
            // lives only as long as the connection does.
            return connection;
        }
    }
}
