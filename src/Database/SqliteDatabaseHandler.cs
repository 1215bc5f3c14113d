using System;
using System.Collections.Generic;
using System.Data;

namespace DrateZa.Database
{
    public class SqliteDatabaseHandler
    {
        public List<HostVulnerabilityItem> GetHostVulnerabilityItems(string sql, List<HostVulnerabilityItem> items) { throw new NotImplementedException(); }
        public DataTable GetSqlQueryResults(string sql, List<HostVulnerabilityItem> items) { throw new NotImplementedException(); }
        public string ReadOne(string sql, List<HostVulnerabilityItem> items) { throw new NotImplementedException(); }
        public void GetColumnNameFromQuery(string sql, out string columnName, out string whereClause) { throw new NotImplementedException(); }
        public List<string> GetRepeatingWhereClauseHost(string sql, string columnName, List<HostVulnerabilityItem> items) { throw new NotImplementedException(); }
        public List<string> GetRepeatingWhereClauseVulnerability(string sql, string columnName, List<HostVulnerabilityItem> items) { throw new NotImplementedException(); }
        public void GetSqlQueryTail(string sql, out string tail) { throw new NotImplementedException(); }
    }
}
