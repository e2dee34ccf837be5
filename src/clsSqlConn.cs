/*
 * Static helpers that run SQL against the server named by the shared SqlStr connection string,
 * which must be set before any call. Each method builds its own SqlConnection inside a using
 * block, so no connection outlives a call. The text-command methods catch errors raised while the
 * command runs, pass the message to clsJavaScript.Show, and return an empty or partial result. The
 * stored-procedure methods let exceptions reach the caller. Query prepares its command through
 * PrepareCommand, and the RunProcedure overloads build theirs through BuildQueryCommand. Both
 * helpers send null input parameter values as DBNull.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace MiteTo
{
    /// <summary>
    /// clsSqlHelper
    /// </summary>
    public class clsSqlConn
    {
        /// <summary>
        /// sql连接字符串 
        /// </summary>
        public static string SqlStr;

        //<summary>
        //执行多条SQL语句，实现数据库事务。
        //</summary>
        //<param name="SQLStringList">多条SQL语句</param>		
        public static int ExecuteSqlTran(List<string> SQLStringList)
        {
            int iReturn = 0;
            using (SqlConnection conn = new SqlConnection(SqlStr))
            {
                // Open sits outside the try, so a connection failure throws to the caller instead
                // of being shown.
                conn.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = conn;
                // All statements share one command and one transaction. Either every statement is
                // committed, or at the first failure all earlier ones are rolled back with it.
                SqlTransaction tx = conn.BeginTransaction();
                cmd.Transaction = tx;
                try
                {
                    int count = 0;
                    for (int n = 0; n < SQLStringList.Count; n++)
                    {
                        string strsql = SQLStringList[n];
                        // Strings of one character or less after trimming are skipped, so an empty
                        // string or a lone ";" never reaches the server.
                        if (strsql.Trim().Length > 1)
                        {
                            cmd.CommandText = strsql;
                            count += cmd.ExecuteNonQuery();
                        }
                    }
                    tx.Commit();
                    // The result is the number of strings in the list, skipped ones included, not
                    // the rows affected. A list of three strings with one blank gives 3.
                    iReturn = SQLStringList.Count;
                }
                catch (Exception ex)
                {
                    tx.Rollback();

                    clsJavaScript.Show(ex.Message);

                    // A rollback returns 0, but so does a successful empty list, so 0 means
                    // failure only for a non-empty list.
                    iReturn = 0;
                }
            }
            return iReturn;

        }

        public static void SQLNotReturn(string SQLStr)
        {
            using (SqlConnection conn = new SqlConnection(SqlStr))
            {
                using (SqlCommand cmd = new SqlCommand(SQLStr, conn))
                {
                    try
                    {
                        // Open is inside the try here, so a connection failure is shown like any
                        // other error and the call simply returns.
                        conn.Open();
                        cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        clsJavaScript.Show(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// sql软分页
        /// </summary>
        /// <param name="strSql">数据库查询语句</param>
        /// <param name="intPageValue">每页记录数</param>
        /// <param name="intNow">当前页码</param>
        /// <param name="arrField">设置Datatable中用到的字段名称</param>
        /// <param name="bitDataTable">未使用</param> 
        public static DataTable sqlPaging(string strSql, int intPageValue, int intNow, string[] arrField, bool bitDataTable)
        {
            DataTable dtbTemp = new DataTable();
            using (SqlConnection conn = new SqlConnection(SqlStr))
            {
                try
                {
                    conn.Open();
                    SqlCommand scmPaging = new SqlCommand(strSql, conn);
                    SqlDataReader sdrPaging = scmPaging.ExecuteReader();
                    // Every name in arrField becomes a string column and must exist in the query's
                    // result. Otherwise the row copy throws, and the rows copied so far are
                    // returned.
                    int intCount = arrField.Length; //字段数
                    dtbTemp = new DataTable("sqlPaging");
                    for (int i = 0; i < intCount; i++)
                    {
                        dtbTemp.Columns.Add(arrField[i], Type.GetType("System.String"));
                    }
                    // A page size or page number of 0 is treated as 1, so intNow 0 shows the first
                    // page. Negative values are not corrected.
                    if (intPageValue == 0)
                    {
                        intPageValue = 1;
                    }
                    if (intNow == 0)
                    {
                        intNow = 1;
                    }
                    string[,] retu = new string[intPageValue, intCount];   //总数据
                    if (intNow != 1)
                    {
                        // Earlier pages are skipped by reading and discarding rows on the client.
                        // With 10 rows a page and page 3, 20 rows are read and dropped, and rows
                        // 21 to 30 are kept. Past the end Read just returns false, so a page
                        // beyond the data gives an empty table.
                        for (int i = 0; i < (intNow - 1) * intPageValue; i++)
                        {
                            sdrPaging.Read();
                        }
                    }
                    for (int i = 0; i < intPageValue; i++)
                    {
                        if (sdrPaging.Read() == true)
                        {

                            // Values are stored as text through Convert.ToString, so a database
                            // NULL becomes an empty string rather than DBNull.
                            DataRow drrAdd = dtbTemp.NewRow();  //新行
                            for (int j = 0; j < intCount; j++)
                            {
                                //循环添加各字段数据     
                                drrAdd[arrField[j]] = System.Convert.ToString(sdrPaging[arrField[j]]);
                            }
                            dtbTemp.Rows.Add(drrAdd);
                        }
                        else
                        {
                            // Stops when the data ends mid-page, so the last page may hold fewer
                            // than intPageValue rows.
                            break;
                        }
                    }
                    conn.Close();
                }
                catch (Exception ex)
                {
                    clsJavaScript.Show(ex.Message);
                }
                // The table is returned even after a failure. If Open failed, it is the unnamed
                // empty table from the start; otherwise it holds the columns and rows added before
                // the error.
                return dtbTemp;
            }
        }

        /// <summary>
        /// 返回sql查询命令的DataSet,若不成功则返回空的DataSet。
        /// </summary>
        /// <param name="SQLStr">SQL语句</param>
        public static DataSet SQLReturnDataSet(string SQLStr, string TableName)
        {
            using (SqlConnection conn = new SqlConnection(SqlStr))
            {
                DataSet ds = new DataSet();
                try
                {
                    conn.Open();

                    SqlDataAdapter da = new SqlDataAdapter(SQLStr, conn);
                    // Fill names the first result table TableName; further result sets get
                    // TableName1, TableName2 and so on.
                    da.Fill(ds, TableName);

                }
                catch (Exception ex)
                {
                    clsJavaScript.Show(ex.Message);
                }
                // On failure the DataSet comes back empty, or holding whatever Fill loaded before
                // the error.
                return ds;
            }
        }

        public static DataSet Query(string SQLString, params SqlParameter[] cmdParms)
        {
            using (SqlConnection connection = new SqlConnection(SqlStr))
            {
                SqlCommand cmd = new SqlCommand();

                // PrepareCommand opens the connection outside the try, so a connection failure
                // throws to the caller.
                PrepareCommand(cmd, connection, null, SQLString, cmdParms);
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    DataSet ds = new DataSet();
                    try
                    {
                        da.Fill(ds, "ds");
                        // Clearing detaches the caller's SqlParameter objects from this command. A
                        // parameter can belong to only one parameter collection, so reusing it in
                        // another command would otherwise throw.
                        cmd.Parameters.Clear();
                    }
                    catch (Exception ex)
                    {
                        clsJavaScript.Show(ex.Message);
                    }
                    return ds;
                }
            }
        }

        private static void PrepareCommand(SqlCommand cmd, SqlConnection conn, SqlTransaction trans, string cmdText, SqlParameter[] cmdParms)
        {
            // Opens only a connection that is not already open, so a caller may pass one it has
            // opened.
            if (conn.State != ConnectionState.Open)
                conn.Open();
            cmd.Connection = conn;
            cmd.CommandText = cmdText;

            if (trans != null)
                cmd.Transaction = trans;

            cmd.CommandType = CommandType.Text;

            if (cmdParms != null)
            {


                foreach (SqlParameter parameter in cmdParms)
                {
                    // An input parameter whose Value is null is sent as DBNull. With null the
                    // provider treats the parameter as not supplied, and the server reports it
                    // missing. Output and return-value parameters are left as they are.
                    if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) &&
                        (parameter.Value == null))
                    {
                        parameter.Value = DBNull.Value;
                    }
                    cmd.Parameters.Add(parameter);
                }
            }
        }

        public static void RunProcedure(string storedProcName, IDataParameter[] parameters)
        {
            using (SqlConnection connection = new SqlConnection(SqlStr))
            {
                connection.Open();
                SqlCommand command = BuildQueryCommand(connection, storedProcName, parameters);
                command.CommandType = CommandType.StoredProcedure;
                // The returned reader is never read, so only the procedure's side effects count.
                // No exception is caught here; all reach the caller.
                command.ExecuteReader(CommandBehavior.CloseConnection);
            }
        }


        /// <summary>
        /// 执行存储过程，返回DataSet
        /// </summary>
        /// <param name="storedProcName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <param name="tableName">DataSet中的表名</param>
        /// <returns>DataSet</returns>
        public static DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, string tableName)
        {
            using (SqlConnection connection = new SqlConnection(SqlStr))
            {
                DataSet dataSet = new DataSet();
                connection.Open();
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = BuildQueryCommand(connection, storedProcName, parameters);
                // There is no try here, so any error from the procedure reaches the caller, unlike
                // the text-query methods.
                sqlDA.Fill(dataSet, tableName);
                connection.Close();
                return dataSet;
            }
        }
        /// <summary>
        /// 调用一个带参数（表名，字段名，Where条件，排序字段，每页记录数，当前页数）存储过程
        /// </summary>
        /// <param name="storedProcName"></param>
        /// <param name="parameters"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static DataSet RunProcedure(string storedProcName, IDataParameter[] parameters, string tableName, int Times)
        {
            using (SqlConnection connection = new SqlConnection(SqlStr))
            {
                DataSet dataSet = new DataSet();
                connection.Open();
                SqlDataAdapter sqlDA = new SqlDataAdapter();
                sqlDA.SelectCommand = BuildQueryCommand(connection, storedProcName, parameters);
                // Times is in seconds; 0 waits without limit, and a negative value throws
                // ArgumentException.
                sqlDA.SelectCommand.CommandTimeout = Times;
                sqlDA.Fill(dataSet, tableName);
                connection.Close();
                return dataSet;
            }
        }


        /// <summary>
        /// 构建 SqlCommand 对象(用来返回一个结果集，而不是一个整数值)
        /// </summary>
        /// <param name="connection">数据库连接</param>
        /// <param name="storedProcName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>SqlCommand</returns>

        private static SqlCommand BuildQueryCommand(SqlConnection connection, string storedProcName, IDataParameter[] parameters)
        {
            SqlCommand command = new SqlCommand(storedProcName, connection);
            command.CommandType = CommandType.StoredProcedure;
            // foreach casts each IDataParameter to SqlParameter, so an element of another
            // provider's type throws InvalidCastException. Null elements are skipped, but a null
            // array throws.
            foreach (SqlParameter parameter in parameters)
            {
                if (parameter != null)
                {
                    if ((parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Input) &&
                        (parameter.Value == null))
                    {
                        parameter.Value = DBNull.Value;
                    }
                    command.Parameters.Add(parameter);
                }
            }
            return command;
        }
    }
}
