/*
 * Small MySQL helpers: opening a connection from the "pos" connection string, filling a DataTable
 * from a SQL string, and loading a language's currency format into a FormatClass.
 */
using System;
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl
{
    public class CDBUtil
    {
        public MySqlConnection EstablishConnection()
        {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["pos"].ConnectionString);
            // The connection comes back already open, and the caller is responsible for closing
            // it.
            conn.Open();
            return conn;
        }

        public DataTable List(string sql, MySqlConnection conn)
        {
            DataTable dt = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(sql, conn);
            da.Fill(dt);
            return dt;
        }
    }

    public class FormatClass
    {
        public string CurrencyFormat;
    }

    public class UtilityFunction
    {
        public void FormatParam(ref FormatClass format, int langId, MySqlConnection conn)
        {
            MySqlCommand cmd = new MySqlCommand("SELECT CurrencyFormat FROM language WHERE LangID=@LangID", conn);
            cmd.Parameters.AddWithValue("@LangID", langId);
            object rs = cmd.ExecuteScalar();
            // If no language row matches or the column is NULL, CurrencyFormat keeps its previous
            // value.
            if (rs != null && rs != DBNull.Value)
                format.CurrencyFormat = rs.ToString();
        }
    }
}
