/*
 * Checks SqliteDatabaseHandler's queries over queryTable and ConsoleHandler's export to a SQLite
 * file. items() turns three hosts into HostVulnerabilityItem rows, and each query test passes that
 * list, with SQL text, to the handler. rows() flattens result tables into pipe-joined strings so
 * whole results can be compared at once. The repeat test chains the helpers in order:
 * GetColumnNameFromQuery splits the selector, a GetRepeatingWhereClause method lists the values,
 * and GetSqlQueryTail supplies the ordering for each per-value query.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using DrateZa;
using DrateZa.Cons;
using DrateZa.Database;
using Xunit;

namespace JalvaTor.Tests
{
    public class SqlTests
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own handler.
        /// </summary>
        private readonly SqliteDatabaseHandler handler = new SqliteDatabaseHandler();

        /// <summary>
        /// ids 1, 2: alpha (High on 443, Informational on 0); 3: o'brien (Medium on 80); 4: gamma, no findings.
        /// </summary>
        private List<HostVulnerabilityItem> items()
        {
            Host a = new Host() { Host_ip = "10.0.0.1", Host_name = "alpha" };
            a.AddVulnerability(new Vulnerability() { Plugin_id = "1", Severity = "High", Severity_number = 1, Port = 443 });
            a.AddVulnerability(new Vulnerability() { Plugin_id = "2", Severity = "Informational", Severity_number = 4, Port = 0 });
            Host b = new Host() { Host_ip = "10.0.0.2", Host_name = "o'brien" };
            b.AddVulnerability(new Vulnerability() { Plugin_id = "3", Severity = "Medium", Severity_number = 2, Port = 80 });
            return handler.CreateHostVulnerabilityItems(new[] { a, b, new Host() { Host_ip = "10.0.0.3", Host_name = "gamma" } });
        }

        private static string[] rows(DataTable table)
        {
            // Convert.ToString turns DBNull into "", so NULL columns show as empty segments; the
            // invariant culture keeps numbers the same on every machine.
            return table.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)))).ToArray();
        }

        [Fact]
        public void ConsoleExportToSqliteWritesQueryTable()
        {
            string folder = TestFiles.NewFolder();
            ConsoleHandler console = TestFiles.ReadAsConsole("", TestFiles.WriteHosts(folder, 2));
            string file = Path.Combine(folder, "out.sqlite");
            // A file that is not SQLite already sits at the target path, and the export is still
            // expected to succeed and replace it.
            File.WriteAllText(file, "an older file");
            TextWriter console_out = Console.Out;
            StringWriter output = new StringWriter();
            // Console output is captured to read the export's messages; the finally block restores
            // it so later tests write to the real console.
            Console.SetOut(output);
            try
            {
                console.ConsoleExportToSqlite(file);
                // The parent folder does not exist, so this export fails, and it must report the
                // failure in its output rather than throw, or the test would stop here.
                console.ConsoleExportToSqlite(Path.Combine(folder, "missing", "out.sqlite"));
            }
            finally
            {
                Console.SetOut(console_out);
            }
            Assert.Contains("SQLite database saved in " + file, output.ToString());
            Assert.Contains("Export to SQLite database failed", output.ToString());

            DataTable table = new DataTable();
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + file))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter("SELECT id, Host_ip, Host_name, Report_name, Host_scan_ended_iso, Plugin_id, Severity, Port, Cvss_base_score FROM queryTable ORDER BY id", connection))
            {
                adapter.Fill(table);
            }
            // Rows run host by host: two hosts from WriteHosts, each with plugin 1000+i (Medium,
            // 443, CVSS 5.0 read back as 5) and 19506 (Informational, 0, no score giving 0).
            // HOST_END is stored in ISO form.
            Assert.Equal(new[]
            {
                "1|10.0.0.1|host1|Weekly scan|2017-01-19 10:10:40|10001|Medium|443|5",
                "2|10.0.0.1|host1|Weekly scan|2017-01-19 10:10:40|19506|Informational|0|0",
                "3|10.0.0.2|host2|Weekly scan|2017-01-19 10:10:40|10002|Medium|443|5",
                "4|10.0.0.2|host2|Weekly scan|2017-01-19 10:10:40|19506|Informational|0|0"
            }, rows(table));
        }

        [Fact]
        public void QueriesReadTheItems()
        {
            List<HostVulnerabilityItem> all = items();
            // Whole rows come back as the list's own items, in the query's row order: ids 4, 3, 2,
            // 1.
            Assert.Equal(new[] { all[3], all[2], all[1], all[0] }, handler.GetHostVulnerabilityItems("SELECT * FROM queryTable ORDER BY id DESC", all));
            // Selecting only id is enough to map rows back to items. Severity_number < 3 keeps
            // High (1, port 443) and Medium (2, port 80) and drops Informational (4) and gamma's
            // NULL, so ordering by Port gives 3, then 1.
            Assert.Equal(new[] { 3, 1 }, handler.GetHostVulnerabilityItems("SELECT id FROM queryTable WHERE Severity_number < 3 ORDER BY Port", all).Select(i => i.id));
            // The host without findings is a row with empty finding columns.
            Assert.Equal(new[] { "10.0.0.1|2", "10.0.0.2|1", "10.0.0.3|0" },
                rows(handler.GetSqlQueryResults("SELECT Host_ip, count(Plugin_id) FROM queryTable GROUP BY Host_ip ORDER BY Host_ip", all)));
            // The apostrophe survives the round trip into the table.
            Assert.Equal("o'brien", handler.ReadOne("SELECT Host_name FROM queryTable WHERE Plugin_id = '3'", all));
            // ReadOne returns the first column of the first row as a string.
            Assert.Equal("443", handler.ReadOne("SELECT max(Port) FROM queryTable", all));
            // A query with no rows gives "", not null.
            Assert.Equal("", handler.ReadOne("SELECT Host_name FROM queryTable WHERE Port = 1", all));

            // Items of one host: the query sees only that host's rows.
            List<HostVulnerabilityItem> alpha = all.Where(i => i.Host.Host_name == "alpha").ToList();
            // The table is built from the list that is passed in, so alpha's two items are all it
            // holds.
            Assert.Equal("2", handler.ReadOne("SELECT count(*) FROM queryTable", alpha));
            Assert.Equal(new[] { "10.0.0.1" }, rows(handler.GetSqlQueryResults("SELECT DISTINCT Host_ip FROM queryTable", alpha)));
        }

        [Theory]
        [InlineData("SELECT * FROM queryTable", "*", "", "")]
        [InlineData("SELECT DISTINCT Host_name, Host_ip FROM queryTable WHERE Severity_number < 3 ORDER BY Host_name", "Host_name", "Severity_number < 3", "ORDER BY Host_name")]
        [InlineData("select Port from queryTable where Port > 0 or Plugin_id = '2' group by Port limit 5", "Port", "Port > 0 or Plugin_id = '2'", "group by Port limit 5")]
        public void QueryIsSplitIntoColumnConditionAndTail(string sql, string column, string where, string tail)
        {
            // The column is the first selected column only, or "*". The where clause is the text
            // between WHERE and the ORDER or GROUP keyword. The tail runs from that keyword to the
            // end, limit included. Keywords match in either case, and any missing part gives "".
            string columnName, whereClause, queryTail;
            handler.GetColumnNameFromQuery(sql, out columnName, out whereClause);
            handler.GetSqlQueryTail(sql, out queryTail);
            Assert.Equal(new[] { column, where, tail }, new[] { columnName, whereClause, queryTail });
        }

        [Fact]
        public void RepeatQueriesSelectTheirRows()
        {
            List<HostVulnerabilityItem> all = items();
            // repeat: one query per value of the first column, as WordDocumentGeneratorSql builds it.
            string selector = "SELECT DISTINCT Host_name FROM queryTable WHERE Severity_number < 3 ORDER BY Host_name";
            string column, where;
            handler.GetColumnNameFromQuery(selector, out column, out where);
            // Each distinct value becomes a quoted SQL literal with inner quotes doubled, so
            // o'brien gives 'o''brien'.
            List<string> literals = handler.GetRepeatingWhereClauseHost(selector, column, all);
            Assert.Equal(new[] { "'alpha'", "'o''brien'" }, literals);
            // Host_name='alpha' AND Severity_number < 3 leaves only id 1, because alpha's other
            // finding has severity 4.
            Assert.Equal(new[] { 1 }, handler.GetHostVulnerabilityItems("SELECT * FROM queryTable WHERE " + column + "=" + literals[0] + " AND " + where, all).Select(i => i.id));
            Assert.Equal(new[] { 3 }, handler.GetHostVulnerabilityItems("SELECT * FROM queryTable WHERE " + column + "=" + literals[1] + " AND " + where, all).Select(i => i.id));
            // The values of the numeric Port column come back unquoted and in the selector's ORDER
            // BY order.
            Assert.Equal(new[] { "80", "443" }, handler.GetRepeatingWhereClauseHost("SELECT Port FROM queryTable WHERE Port > 0 ORDER BY Port", "Port", all));

            // vulnerability_table: one query per result row's id, with the selector's tail.
            selector = "SELECT Plugin_id, id FROM queryTable WHERE Severity_number < 3 ORDER BY Port";
            // Ordered by Port, the rows are id 3 (port 80), then id 1 (port 443). In this data
            // each Plugin_id equals its item's id.
            List<string> ids = handler.GetRepeatingWhereClauseVulnerability(selector, "Plugin_id", all);
            Assert.Equal(new[] { "3", "1" }, ids);
            string tail;
            handler.GetSqlQueryTail(selector, out tail);
            // The selector's tail, "ORDER BY Port", follows the id condition, and id 3 is all[2].
            Assert.Equal(new[] { all[2] }, handler.GetHostVulnerabilityItems("SELECT * FROM queryTable WHERE id =" + ids[0] + " " + tail, all));
        }
    }
}
