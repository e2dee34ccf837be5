/*
 * Builds INSERT, UPDATE, DELETE and SELECT statements by joining caller-supplied table names,
 * column names and value text, then runs them through clsSqlConn. Each write method has an
 * overload taking a bool. That overload returns the SQL string without running it, and the bool's
 * value is never read. The running versions return "ok", or "no" followed by the error message,
 * instead of throwing. Every piece is pasted in verbatim, so callers must supply values already
 * written as SQL literals.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Web;

namespace MiteTo
{
    public class clsService
    {
        public clsService()
        { }
        /// <summary>
        /// 插入新记录(strField为字段数组，strValue为要插入的相应字段的值数组,必须一一对应)
        /// </summary>
        /// <param name="strField"></param>
        /// <param name="strValue"></param>
        /// <returns></returns>
        public static string InsertTable(string[] strField, string[] strValue, string TableName)
        {
            int i = 0;
            string strFields, strValues;
            string sql;
            strFields = "";
            strValues = "";
            // strValue is indexed by strField's positions, so it needs at least as many entries,
            // and any extras are ignored. Fields {"Name","Age"} with values {"'x'","3"} give
            // INSERT INTO T (Name,Age) VALUES ( 'x',3).
            for (i = 0; i < strField.Length; i++)
            {
                strFields += strField[i];
                strValues += strValue[i];
                if (i < strField.Length - 1)
                {
                    strFields += ",";
                    strValues += ",";
                }
            }
            sql = "INSERT INTO " + TableName + " (" + strFields + ") VALUES ( " + strValues + ")";
            try
            {
                MiteTo.clsSqlConn.SQLNotReturn(sql);
                return "ok";
            }
            catch (Exception err)
            {
                return "no" + err.Message;
            }
        }
        public static string InsertTable(string[] strField, string[] strValue, string TableName, bool returnSql)
        {
            int i = 0;
            string strFields, strValues;
            string sql;
            strFields = "";
            strValues = "";
            for (i = 0; i < strField.Length; i++)
            {
                strFields += strField[i];
                strValues += strValue[i];
                if (i < strField.Length - 1)
                {
                    strFields += ",";
                    strValues += ",";
                }
            }
            sql = "INSERT INTO " + TableName + " (" + strFields + ") VALUES ( " + strValues + ")";
            return sql;
        }

        /// <summary>
        /// 修改表
        /// </summary>
        /// <param name="strField"></param>
        /// <param name="strValue"></param>
        /// <param name="strWhere"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public static string UpdateTable(string[] strField, string[] strValue, string strWhere, string TableName)
        {
            int i = 0;
            string sql;
            string strValues;
            strValues = "";

            // Pairs become "col=value" joined by commas. strWhere is appended after a space
            // exactly as written, so it must carry the WHERE keyword itself, e.g. "WHERE Id=5". An
            // empty strWhere updates every row.
            for (i = 0; i < strField.Length; i++)
            {
                strValues = strValues + strField[i] + "=" + strValue[i];
                if (i < strField.Length - 1)
                {
                    strValues += ",";
                }
            }

            sql = "UPDATE " + TableName + " SET " + strValues + " " + strWhere;
            try
            {
                MiteTo.clsSqlConn.SQLNotReturn(sql);
                return "ok";
            }
            catch (Exception err)
            {
                return "no" + err.Message;
            }
        }
        public static string UpdateTable(string[] strField, string[] strValue, string strWhere, string TableName, bool returnSql)
        {
            int i = 0;
            string sql;
            string strValues;
            strValues = "";

            for (i = 0; i < strField.Length; i++)
            {
                strValues = strValues + strField[i] + "=" + strValue[i];
                if (i < strField.Length - 1)
                {
                    strValues += ",";
                }
            }

            sql = "UPDATE " + TableName + " SET " + strValues + " " + strWhere;
            return sql;
        }

        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="strFile">数据库中的属性名称</param>
        /// <param name="intId">要删除的值，如：'1','2','3'</param>
        /// <param name="TableName">表名</param>
        /// <returns>删除返回是否成功</returns>
        public static string DeleteTable(string strFile, string intId, string TableName)
        {
            string sql;
            // intId is the list inside IN(...): "'1','2','3'" with field Id gives DELETE FROM T
            // WHERE Id IN('1','2','3').
            sql = "DELETE FROM " + TableName + " WHERE " + strFile + " IN(" + intId + ")";

            try
            {
                MiteTo.clsSqlConn.SQLNotReturn(sql);
                return "ok";
            }
            catch (Exception err)
            {
                // Unlike the other write methods, this one also alerts the error through
                // clsJavaScript, which uses the page set for the current request.
                MiteTo.clsJavaScript.Show(err.Message);
                return "no" + err.Message;
            }
        }
        public static string DeleteTable(string strFile, string intId, string TableName, bool returnSql)
        {
            string sql;
            sql = "DELETE FROM " + TableName + " WHERE " + strFile + " IN(" + intId + ")";
            return sql;
        }
        /// <summary>
        /// 删除全部
        /// </summary>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public static string DeleteTable(string TableName)
        {
            string sql;
            // There is no WHERE clause, so every row of the table is removed.
            sql = "DELETE FROM " + TableName;
            try
            {
                MiteTo.clsSqlConn.SQLNotReturn(sql);
                return "ok";
            }
            catch (Exception err)
            {
                return "no" + err.Message;
            }
        }
        public static string DeleteTable(string TableName, bool returnSql)
        {
            string sql;
            sql = "DELETE FROM " + TableName;
            return sql;
        }
        //取得数据
        public static DataSet GetTable(string strTableName, string TableName, string strField)
        {
            string sql;
            DataSet dst = new DataSet();

            sql = "SELECT " + strField + " FROM " + TableName;
            // strTableName is handed to SQLReturnDataSet along with the query. On failure dst
            // stays the empty DataSet created above, and the error is alerted instead of thrown.
            try
            {
                dst = MiteTo.clsSqlConn.SQLReturnDataSet(sql, strTableName);
            }
            catch (Exception err)
            {
                MiteTo.clsJavaScript.Show(err.Message);
            }
            return dst;
        }
        /// <summary>
        /// 求当前页数据
        /// </summary>
        /// <param name="TableName">表名</param>
        /// <param name="intNow">当前页</param>
        /// <param name="intPageValue">每页数据</param>
        /// <param name="arrField">要查询的字段</param>
        /// <returns>返回一个DataTable</returns>
        public static DataTable GetTable(string TableName, int intNow, int intPageValue, string[] arrField)
        {
            // field is the same array as arrField, not a copy, so the caller's array ends up
            // holding bare column names. The SELECT list keeps each trimmed entry whole. field
            // instead gets the last space-separated word of the entry, minus everything up to its
            // first dot. " a.Name AS N " adds "a.Name AS N" to the list and leaves "N"; "t.Id"
            // leaves "Id".
            string[] field = arrField;
            string strField = "";
            string sql;
            for (int i = 0; i < arrField.Length; i++)
            {
                string getarrField = arrField[i].Trim();
                strField += getarrField;
                if (i < arrField.Length - 1)
                {
                    strField += ",";
                }
                if (getarrField != arrField[i])
                {
                    field[i] = getarrField;
                }
                if (getarrField.IndexOf(" ") > -1)
                {
                    string[] arrGetarrField = getarrField.Split(' ');
                    field[i] = arrGetarrField[arrGetarrField.Length - 1];
                }
                if (field[i].IndexOf(".") > -1)
                {
                    field[i] = field[i].Remove(0, field[i].IndexOf(".") + 1);
                }
            }
            sql = "select " + strField + " FROM " + TableName;
            DataTable dst = new DataTable();

            // Page size is passed before page number, the reverse of this method's own parameter
            // order. Errors from sqlPaging are not caught here.
            dst = MiteTo.clsSqlConn.sqlPaging(sql, intPageValue, intNow, field, true);

            return dst;
        }
    }
}
