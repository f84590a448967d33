/*
 * Reads from MySQL the shop rows of ProductLevel that a staff role is granted through
 * productlevelaccess, leaving out deleted rows and sorting by ProductLevelID.
 */
using System.Data;
using MySql.Data.MySqlClient;

namespace BackOfficeClass.Configuration
{
    public class CCategory
    {
        // The shops that the staff role may access; productLevelId -999 means all of them.
        public DataTable GetProductLevelAccess(int productLevelId, int staffRoleId, MySqlConnection conn)
        {
            DataTable dt = new DataTable();
            string sql = "SELECT p.* FROM ProductLevel p INNER JOIN productlevelaccess a ON a.ProductLevelID=p.ProductLevelID \n" +
                         "  WHERE a.StaffRoleID=@StaffRoleID AND p.IsShop=1 AND p.Deleted=0";
            if (productLevelId != -999)
                sql += " AND p.ProductLevelID=@ProductLevelID";
            // ORDER BY is appended after the optional shop filter, so the statement is valid with
            // or without it.
            sql += " ORDER BY p.ProductLevelID";
            MySqlDataAdapter da = new MySqlDataAdapter(sql, conn);
            da.SelectCommand.Parameters.AddWithValue("@StaffRoleID", staffRoleId);
            // This parameter is bound in both cases, but only the filtered query refers to it.
            da.SelectCommand.Parameters.AddWithValue("@ProductLevelID", productLevelId);
            da.Fill(dt);
            return dt;
        }
    }
}
