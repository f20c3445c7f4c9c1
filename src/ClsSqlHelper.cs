/*
 * Keeps one lazily created SqlConnection and an optional transaction, and runs SQL text through
 * them. The constructor reads server, database, user and password from the Erp section of
 * HXErp.ini in the application folder. Each query method goes through CnOpen, which checks those
 * settings, creates the connection once and reopens it when it is closed. Commands are enlisted in
 * MainTran, which stays null until BeginTran. Results come back as DataSets filled by adapters, as
 * open readers, or as error text in sErr.
 */
using System.Data.SqlClient;
using System.Data;

namespace HX_Load
{
    public class ClsSqlHelper : System.IDisposable
    {
        #region "变量"
        /// <summary>
        /// Shared by every command. It is created on the first CnOpen and set back to null only by
        /// CnDispose, after which the next CnOpen builds a new one.
        /// </summary>
        private SqlConnection MainCn = null;
        /// <summary>
        /// Each command built here is assigned this value, so after BeginTran all work runs inside
        /// that transaction until Commit or RollBack.
        /// </summary>
        private SqlTransaction MainTran = null;
        public string sServer;
        public string sDataBase;
        public string sUser;
        public string sPassword;
        #endregion

        public void BeginTran()
        {
            // In the code shown, CnOpen returns true or throws, so this early return is not
            // reached.
            if (!CnOpen()) return;
            MainTran = MainCn.BeginTransaction();
        }

        public void Commit()
        {
            // Requires an earlier BeginTran; while MainTran is null this call throws a
            // NullReferenceException.
            MainTran.Commit();
            CnClose();
        }

        public void RollBack()
        {
            MainTran.Rollback();
            CnClose();
        }
        /// <summary>
        /// 构造
        /// </summary>
        public ClsSqlHelper()
        {
            // A key missing from the ini comes back as the default text, which CheckOpen and
            // CnOpen reject for server and database.
            sServer = ClsIni.ReadIni("Erp", "Server", ClsPub.AppPath + "\\HXErp.ini");
            sDataBase = ClsIni.ReadIni("Erp", "DataBase", ClsPub.AppPath + "\\HXErp.ini");
            sUser = ClsIni.ReadIni("Erp", "UserName", ClsPub.AppPath + "\\HXErp.ini");
            sPassword = ClsIni.ReadIni("Erp", "PassWord", ClsPub.AppPath + "\\HXErp.ini");
        }
        /// <summary>
        /// 检查连接属性
        /// </summary>
        public bool CheckOpen()
        {
            if ((sServer == "") || (sServer == "没有找到！"))
            {
                throw new System.Exception("错误的服务器名!");
            }
            if ((sDataBase == "") || (sDataBase == "没有找到！"))
            {
                throw new System.Exception("错误的数据库名!");
            }
            // Connects to master, so this checks only that the server accepts the login. A
            // database name that does not exist on the server still passes.
            SqlConnection MainCn1 = new SqlConnection("Data Source=" + sServer + ";DataBase=master" + ";User ID=" + sUser + ";PWD=" + sPassword + " ");
            try
            {
                MainCn1.Open();
                MainCn1.Close();
                return true;
            }
            catch (System.Exception er1)
            {
                // The new message appends server and database, e.g. "<error text>,SRV,ERP", so the
                // failing settings appear in the error.
                throw new System.Exception(er1.Message + "," + sServer + "," + sDataBase);
            }
        }
        /// <summary>
        /// 打开
        /// </summary>
        private bool CnOpen()
        {
            if (sServer == "" || sServer == "没有找到！")
            {
                throw new System.Exception("错误的服务器名!");
            }
            else if (sDataBase == "" || sDataBase == "没有找到！")
            {
                throw new System.Exception("错误的数据库名!");
            }
            else if (MainCn == null)
            {
                // Built only once. Later changes to sServer or the other public fields reach the
                // connection only after CnDispose has cleared it.
                MainCn = new SqlConnection("Data Source=" + sServer + ";DataBase=" + sDataBase + ";User ID=" + sUser + ";PWD=" + sPassword + " ");
            }
            // Any state other than Closed is treated as usable, so a connection that is already
            // open is reused as it is.
            if (MainCn.State == ConnectionState.Closed)
            {
                try
                {
                    MainCn.Open();
                    return true;
                }
                catch (System.Exception er1)
                {
                    throw new System.Exception(er1.Message + "," + sServer + "," + sDataBase);
                }
            }
            else
                return true;

        }
        /// <summary>
        /// 关闭
        /// </summary>
        public void CnClose()
        {
            if (MainCn != null) MainCn.Close();
        }
        /// <summary>
        /// 释放
        /// </summary>
        public void CnDispose()
        {
            if (MainCn != null)
            {
                MainCn.Dispose();
                MainCn = null;
            }
        }

        /// <summary>
        /// 创建参数"@..."
        /// </summary>
        /// <param name="ParamName">参数名称</param>
        /// <param name="DbType">参数类型</param>
        /// <param name="Size">长度</param>
        /// <param name="Value">参数值</param>
        public SqlParameter MakeInParam(string ParamName, SqlDbType DbType, int Size, object Value)
        {
            return MakeParam(ParamName, DbType, Size, ParameterDirection.Input, Value);
        }
        /// <summary>
        /// 创建一个参数
        /// </summary>
        private SqlParameter MakeParam(string ParamName, System.Data.SqlDbType DbType, int Size, System.Data.ParameterDirection Direction, object Value)
        {
            SqlParameter param;
            // With a Size of 0 or less, the parameter is built without a size and SqlParameter
            // infers one from the value.
            if (Size > 0)
                param = new SqlParameter(ParamName, DbType, Size);
            else
                param = new SqlParameter(ParamName, DbType);

            param.Direction = Direction;
            // Only an output parameter given null keeps its Value unset; every other case copies
            // Value, including null for input parameters.
            if (!(Direction == System.Data.ParameterDirection.Output && Value == null))
                param.Value = Value;
            return param;
        }
        #region "存储过程_不返回值"
        /// <summary>
        /// 存储过程_不返回值
        /// </summary>
        /// <param name="procName">存储过程名</param>
        public void RunProc(string procName)
        {
            if (!CnOpen()) { return; }
            try
            {
                // CommandType stays at its Text default, so procName is run as SQL text.
                SqlCommand cmd = new SqlCommand(procName, MainCn);
                cmd.Transaction = MainTran;
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception er1)
            {
                throw er1;
            }

        }
        /// <summary>
        /// 存储过程_不返回值
        /// </summary>
        /// <param name="procName">存储过程名</param>
        public void RunProc(string procName, ref string sErr)
        {
            if (!CnOpen())
            {
                sErr = "连接数据库失败！";
                return;
            }
            try
            {
                SqlCommand cmd = new SqlCommand(procName, MainCn);
                cmd.Transaction = MainTran;
                cmd.ExecuteNonQuery();
            }
            catch (System.Exception er1)
            {

                // sErr is filled before the exception is thrown again, so a caller that catches it
                // has both.
                sErr = er1.Message;
                throw er1;
            }

        }
        #endregion
        #region "存储过程_返回值"
        /// <summary>
        /// 存储过程_返回值
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="prams">参数数组</param>
        /// <param name="tbName">表名称</param>
        public DataSet RunProcReturn(string procName, SqlParameter[] prams, string tbName)
        {
            SqlDataAdapter dataAdapter = CreateDataAdapter(procName, prams);

            // CreateDataAdapter returns null only when CnOpen returns false.
            if (dataAdapter == null) return null;

            DataSet dataSet = new DataSet();
            try
            {
                dataAdapter.Fill(dataSet, tbName);

                return dataSet;
            }
            catch (System.Exception er1)
            {
                throw er1;
            }
        }
        public DataSet RunProcReturn(string procName, string tbName)
        {
            // In the code shown, CreateDataAdapter either returns an adapter or throws from
            // CnOpen, so this overload has no null check.
            SqlDataAdapter dataAdapter = CreateDataAdapter(procName, null);
            DataSet dataSet = new DataSet();
            try
            {
                dataAdapter.Fill(dataSet, tbName);
                return dataSet;
            }
            catch (System.Exception er1)
            {
                throw er1;
            }
        }
        /// <summary>
        /// 返回参数
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="tbName">表名称</param>
        public DataSet RunProcReturn(string procName, string tbName, ref string sErr)
        {
            SqlDataAdapter dataAdapter = CreateDataAdapter(procName, null);
            DataSet dataSet = new DataSet();
            try
            {
                dataAdapter.Fill(dataSet, tbName);
                return dataSet;
            }
            catch (System.Exception er1)
            {
                sErr = er1.Message;
                // Unlike the other overloads, a failed fill returns null with the message in sErr
                // instead of throwing.
                return null;
            }
        }
        /// <summary>
        /// 创建一个数据适配器
        /// </summary>
        /// <param name="procName">存储过程名</param>
        /// <param name="prams">参数数组</param>
        private SqlDataAdapter CreateDataAdapter(string procName, SqlParameter[] prams)
        {
            if (CnOpen())
            {
                SqlDataAdapter dataAdapter = new SqlDataAdapter(procName, MainCn);
                // Text command type, so procName can be any SELECT or batch. The 120-second
                // timeout replaces the 30-second default.
                dataAdapter.SelectCommand.CommandType = CommandType.Text;
                dataAdapter.SelectCommand.CommandTimeout = 120;
                dataAdapter.SelectCommand.Transaction = MainTran;
                if (prams != null)
                {
                    // The caller's SqlParameter objects are added to this command. ADO.NET throws
                    // if a parameter already belongs to another command's collection, so an array
                    // cannot be passed to a second call while the first command still holds it.
                    foreach (SqlParameter parameter in prams)
                        dataAdapter.SelectCommand.Parameters.Add(parameter);
                }

                // Appended after the caller's parameters, so the ReturnValue entry is always last
                // in the collection.
                dataAdapter.SelectCommand.Parameters.Add(
                    new SqlParameter("ReturnValue", SqlDbType.Int, 4,
                    ParameterDirection.ReturnValue, false, 0, 0,
                    string.Empty, DataRowVersion.Default, null));

                return dataAdapter;
            }
            else
            {
                return null;
            }

        }


        /// <summary>
        /// 创建一个数据连接命令
        /// </summary>
        private SqlCommand CreateCommand(string procName, SqlParameter[] prams)
        {
            if (CnOpen())
            {
                // Same setup as CreateDataAdapter, returning a bare command instead of an adapter.
                SqlCommand cmd = new SqlCommand(procName, MainCn);
                cmd.CommandType = CommandType.Text;

                cmd.Transaction = MainTran;
                if (prams != null)
                {
                    foreach (SqlParameter parameter in prams)
                        cmd.Parameters.Add(parameter);
                }

                cmd.Parameters.Add(
                    new SqlParameter("ReturnValue", SqlDbType.Int, 4,
                    ParameterDirection.ReturnValue, false, 0, 0,
                    string.Empty, DataRowVersion.Default, null));
                return cmd;
            }
            else
                return null;
        }
        /// <summary>
        /// 创建一个数据连接命令
        /// </summary>
        public bool CreateCommand(string procName, byte[] FileList, ref string sErr)
        {
            try
            {
                if (CnOpen())
                {
                    // procName must be SQL text that refers to @FileList, e.g. an INSERT whose
                    // VALUES list contains @FileList, which receives the bytes.
                    SqlCommand cmd = new SqlCommand(procName, MainCn);
                    cmd.Transaction = MainTran;
                    cmd.Parameters.AddWithValue("@FileList", FileList);
                    cmd.ExecuteNonQuery();
                    return true;
                }
                else
                {
                    sErr = "连接失败！";
                    return false;
                }
            }
            catch (System.Exception er1)
            {
                sErr = er1.Message;
                return false;
            }
        }
        #endregion

        public SqlDataReader RunReader(string sSQL, string tbName, ref string sErr)
        {
            if (!CnOpen())
            {
                sErr = "连接数据库失败！";
                return null;
            }
            try
            {
                SqlCommand cmd = new SqlCommand(sSQL, MainCn);
                cmd.Transaction = MainTran;

                // The reader keeps the shared connection busy. Under default connection settings,
                // any other command on MainCn throws until the reader is closed.
                return cmd.ExecuteReader();
            }
            catch (System.Exception er1)
            {
                sErr = er1.Message;
                return null;
            }

        }
        #region IDisposable 成员

        public void Dispose()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        #endregion
    }
}
