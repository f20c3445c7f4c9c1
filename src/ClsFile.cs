/*
 * Copies files between local disk and a SQL Server table as binary data, using one connection
 * string built in the constructor from server, database, login and password. Both Insert_File
 * overloads open a new connection for each call, read the whole file through FileToByteArray and
 * insert one row whose column list the caller supplies. They report failure by returning false
 * with the message in sErr. Get_File goes the other way: it runs a caller-supplied query and
 * writes the named column of the first row to a local file.
 */
using System;
using System.Data.SqlClient;
using System.IO;

namespace HX_Load
{
    public class ClsFile
    {
        private string _server = string.Empty;
        private string _database = string.Empty;
        private string _uid = string.Empty;
        private string _pwd = string.Empty;
        /// <summary>
        /// Set only by the constructor, so later calls always use the server, database and login
        /// given at construction.
        /// </summary>
        private string _sqlConnection = string.Empty;
        public ClsFile(string server, string database, string uid, string pwd)
        {
            _server = server;
            _database = database;
            _uid = uid;
            _pwd = pwd;
            // Keyword form, e.g. server S, database D, uid U, pwd P gives
            // "server=S;database=D;uid=U;pwd=P".
            _sqlConnection = "server=" + _server + ";database=" + _database + ";uid=" + _uid + ";pwd=" + _pwd;
        }
        #region 保存文件____根据名称
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="sPath">文件绝对路径</param>
        public bool Insert_File(string table, string fieldName, string sName, long sNo, long sSize, string sPath, ref string sErr)
        {
            SqlConnection conn = new SqlConnection(_sqlConnection);
            try
            {
                conn.Open();
                byte[] filebuff = FileToByteArray(sPath);
                string sql;
                // fieldName must list four columns in the order of the VALUES list: name, number,
                // file bytes, size. Form1 passes "FName,FNumber,FFile,FFileSize". sNo and sSize go
                // into the text as literal numbers, while the name and bytes are sent as
                // parameters.
                sql = "  INSERT INTO " + table + "(" + fieldName + ") VALUES (@FName," + sNo.ToString() + ",@FileList," + sSize.ToString() + ")";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@FName", sName ?? string.Empty);
                // A byte[] passed to AddWithValue becomes a binary parameter, so the whole file
                // goes in as one value.
                cmd.Parameters.AddWithValue("@FileList", filebuff);
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch (System.Exception ex)
            {
                // Any failure, including a missing file, comes back as false with the message in
                // sErr rather than as an exception, and the connection is closed.
                conn.Close();
                sErr = ex.Message;
                return false;
            }
            return true;
        }
        #endregion
        #region 保存文件_______根据编号
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="sPath">文件绝对路径</param>
        public bool Insert_File(string table, string fieldName, long HInterID, int HEntryID, string sPath, ref string sErr)
        {
            SqlConnection conn = new SqlConnection(_sqlConnection);
            try
            {
                conn.Open();
                byte[] filebuff = FileToByteArray(sPath);
                string sql;
                // Column order here is interior id, entry id, file bytes, path. sPath is stored
                // exactly as given, including the full local path.
                sql = "  INSERT INTO " + table + "(" + fieldName + ") VALUES (" + HInterID.ToString() + "," + HEntryID.ToString() + ",@FileList,@FilePath)";
                SqlCommand cmd = new SqlCommand(sql, conn);
                cmd.Parameters.AddWithValue("@FileList", filebuff);
                cmd.Parameters.AddWithValue("@FilePath", sPath);
                cmd.ExecuteNonQuery();
                conn.Close();
            }
            catch (System.Exception ex)
            {
                conn.Close();
                sErr = ex.Message;
                return false;
            }
            return true;
        }

        #endregion
        /// <summary>
        /// 使用FileStream读取文件并返回Byte[]
        /// </summary>
        /// <param name="FilePath">文件路径</param>
        /// <returns>文件的二进制数组</returns>
        public byte[] FileToByteArray(string FilePath)
        {
            // OpenRead throws when the path does not exist. Both Insert_File overloads catch this
            // and return it in sErr.
            FileStream fs = new FileInfo(FilePath).OpenRead();//打开文件。

            // The array is as long as the file, so the whole file is held in memory at once.
            Byte[] b = new Byte[fs.Length];//创建和文件等长的字节数组。

            //读取文件中的二进制数据
            fs.Read(b, 0, Convert.ToInt32(fs.Length));
            fs.Close();
            return b;
        }
        #region 从数据库往本地取文件
        /// <summary>
        /// sql must be a complete query. Only its first row is read, and fieldName must name a
        /// column holding binary data; a NULL value makes the byte[] cast throw.
        /// </summary>
        public void Get_File(string sql, string fieldName, string FileName)
        {

            SqlConnection conn = new SqlConnection(_sqlConnection);
            conn.Open();
            SqlCommand cmd = new SqlCommand(sql, conn);
            SqlDataReader rs = cmd.ExecuteReader();

            byte[] filebuff = null;

            if (rs.Read())
            {
                filebuff = (byte[])rs[fieldName];

            }
            // The reader and connection are closed before the local file is touched, so the
            // database is released while the bytes are written.
            rs.Close();
            conn.Close();
            // If the query returns no row, this throws and FileName is left as it was.
            if (filebuff == null) throw new Exception("没有找到！");
            // Create empties an existing file, so none of its old bytes stay after the new ones.
            FileStream fs = new FileInfo(FileName).Create();
            try
            {
                fs.Write(filebuff, 0, filebuff.Length);
            }
            finally
            {
                fs.Close();
            }
        }
        #endregion
    }
}
