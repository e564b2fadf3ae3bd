/*
 * Runs read queries against the database named by the SqlDbConnStr connection string and returns
 * the rows as DataTables. Each public method builds SQL text plus a name-to-value dictionary and
 * passes both to Query. Query creates the connection and command through the configured provider
 * factory, turns each dictionary entry into a parameter, and loads the reader into a new table.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Web.Configuration;

namespace DB.Sign.DAT
{
    public class Sign
    {
        /// <summary> 取得表單資料與其再簽筆數
        /// </summary>
        /// <param name="yearlist">年度，0 為不限</param>
        public DataTable SelectActMainData(int yearlist, string acmWordNum, int acmNo1)
        {
            // A yearlist of 0 makes the year test true for every row, so all years match; the
            // subquery count is worked out separately for each ActMain row.
            string sql = "SELECT a.acmKidNum,"
                       + " (SELECT COUNT(*) FROM ActVisa1 v WHERE v.acmYear = a.acmYear AND v.acmWordNum = a.acmWordNum AND v.acmNo1 = @acmNo1) AS actVisa1Count"
                       + " FROM ActMain a WHERE a.acmWordNum = @acmWordNum AND (@yearlist = 0 OR a.acmYear = @yearlist)";
            Dictionary<string, object> pList = new Dictionary<string, object>();
            pList.Add("yearlist", yearlist);
            pList.Add("acmWordNum", acmWordNum);
            pList.Add("acmNo1", acmNo1);
            return Query(sql, pList);
        }

        /// <summary> 取得連結入口，pList 的鍵為 SysMenu 的欄位
        /// </summary>
        public DataTable SelectSysMenuData(Dictionary<string, string> pList)
        {
            string sql = "SELECT PK_MnuNo, mnuUrl FROM SysMenu WHERE 1 = 1";
            Dictionary<string, object> param = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> item in pList)
            {
                // Each key goes into the SQL text as both the column name and the parameter name;
                // an empty dictionary leaves only WHERE 1 = 1, which returns every menu row.
                sql = sql + " AND " + item.Key + " = @" + item.Key;
                param.Add(item.Key, item.Value);
            }
            return Query(sql + " ORDER BY PK_MnuNo", param);
        }

        private DataTable Query(string sql, Dictionary<string, object> pList)
        {
            ConnectionStringSettings connStr = WebConfigurationManager.ConnectionStrings["SqlDbConnStr"];
            DbProviderFactory factory = DbProviderFactories.GetFactory(connStr.ProviderName);
            DataTable dt = new DataTable();
            using (DbConnection conn = factory.CreateConnection())
            using (DbCommand cmd = conn.CreateCommand())
            {
                conn.ConnectionString = connStr.ConnectionString;
                cmd.CommandText = sql;
                foreach (KeyValuePair<string, object> item in pList)
                {
                    DbParameter p = cmd.CreateParameter();
                    // Dictionary keys carry no @, so it is added here to match the placeholders in
                    // the SQL.
                    p.ParameterName = "@" + item.Key;
                    p.Value = item.Value;
                    cmd.Parameters.Add(p);
                }
                conn.Open();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    dt.Load(reader);
                }
            }
            return dt;
        }
    }
}
