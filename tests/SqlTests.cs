/*
 * Runs clsSqlConn, clsService and clsCommon against MiteTo.Stubs.SqlServer, which keeps its data
 * in a temporary file. SqlServerFixture starts it, points the static clsSqlConn.SqlStr at its port
 * and loads Zy_Spell.sql. xUnit shares that one fixture, and so one database, across all SqlTests,
 * so each test creates a table of its own name. Rows runs SQL through clsSqlConn.Query and takes
 * the table named ds. Fill creates an Id and Name table with rows 1 to count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Xunit;
using MiteTo;

namespace MiteTo.Tests
{
    /// <summary>Starts the SQL Server stand-in on a free port with a new database file.</summary>
    public class SqlServerFixture : IDisposable
    {
        readonly MiteTo.Stubs.SqlServer server;
        /// <summary>
        /// GetTempFileName creates the empty file at once; Dispose deletes it after the server
        /// stops.
        /// </summary>
        readonly string dbFile = Path.GetTempFileName();

        public SqlServerFixture()
        {
            server = new MiteTo.Stubs.SqlServer(dbFile);
            // Start(0) answers the port it listens on, and that port goes into the static
            // connection string that the library calls read.
            clsSqlConn.SqlStr = "Server=127.0.0.1," + server.Start(0) + ";Database=MiteTo;User ID=sa;Password=x";
            // Zy_Spell.sql from the output folder creates the Zy_Spell table that
            // GetZyCodeReadsZySpell fills.
            clsSqlConn.SQLNotReturn(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Zy_Spell.sql")));
        }

        public void Dispose()
        {
            server.Stop();
            File.Delete(dbFile);
        }
    }

    public class SqlTests : IClassFixture<SqlServerFixture>
    {
        /// <summary>
        /// Also used for parameterised inserts, where the returned table is simply ignored.
        /// </summary>
        static DataTable Rows(string sql, params SqlParameter[] parameters)
        {
            return clsSqlConn.Query(sql, parameters).Tables["ds"];
        }

        static void Fill(string table, int count)
        {
            // Rows are numbered from 1, so Fill with 10 gives Ids 1 to 10 and names n1 to n10,
            // which the paging and count tests depend on.
            clsSqlConn.SQLNotReturn("create table " + table + " (Id int, Name nvarchar(20))");
            for (int i = 1; i <= count; i++)
                Rows("insert into " + table + " values (@id, @name)", new SqlParameter("@id", i), new SqlParameter("@name", "n" + i));
        }

        [Fact]
        public void ExecuteSqlTranCommitsEveryStatement()
        {
            clsSqlConn.SQLNotReturn("create table TranOk (Id integer primary key)");
            // All three list entries go through one call, the middle one blank. The result is 3
            // while only 2 rows exist afterwards.
            int result = clsSqlConn.ExecuteSqlTran(new List<string> { "insert into TranOk default values", " ", "insert into TranOk default values" });
            Assert.Equal(3, result);
            Assert.Equal(2, Rows("select Id from TranOk").Rows.Count);
        }

        [Fact]
        public void ExecuteSqlTranRollsBackOnABadStatement()
        {
            clsSqlConn.SQLNotReturn("create table TranBad (Id integer primary key)");
            // The second statement fails, so the answer is 0 and the first insert is rolled back,
            // leaving TranBad empty.
            int result = clsSqlConn.ExecuteSqlTran(new List<string> { "insert into TranBad default values", "insert into NoSuchTable default values" });
            Assert.Equal(0, result);
            Assert.Empty(Rows("select Id from TranBad").Rows);
        }

        [Fact]
        public void SQLNotReturnAndSQLReturnDataSet()
        {
            clsSqlConn.SQLNotReturn("create table Plain (Id int, Name nvarchar(20))");
            Rows("insert into Plain values (@id, @name)", new SqlParameter("@id", 7), new SqlParameter("@name", "中文"));
            // Id * Id turns 7 into 49, and the value read back is a long, 49L.
            clsSqlConn.SQLNotReturn("update Plain set Id = Id * Id");
            DataSet ds = clsSqlConn.SQLReturnDataSet("select Id, Name from Plain", "plain");
            Assert.Equal("中文", ds.Tables["plain"].Rows[0]["Name"]);
            Assert.Equal(49L, ds.Tables["plain"].Rows[0]["Id"]);
        }

        [Fact]
        public void QueryTakesParametersAndNull()
        {
            // One column of each common type checks the round trip. Null reads back as DBNull,
            // decimal converts to 12.5, float is exactly 0.25, bit converts to 1, and datetime's
            // text starts with the inserted date and time.
            clsSqlConn.SQLNotReturn("create table QP (Name nvarchar(20), Note nvarchar(20), Price decimal(9,2), Rate float, Paid bit, Day datetime)");
            Rows("insert into QP values (@n, @note, @price, @rate, @paid, @day)", new SqlParameter("@n", "甲"), new SqlParameter("@note", null),
                new SqlParameter("@price", 12.5m), new SqlParameter("@rate", 0.25), new SqlParameter("@paid", true), new SqlParameter("@day", new DateTime(2024, 2, 29, 8, 30, 0)));
            DataRow row = Rows("select Note, Price, Rate, Paid, Day from QP where Name = @n", new SqlParameter("@n", "甲")).Rows[0];
            Assert.Equal(DBNull.Value, row["Note"]);
            Assert.Equal(12.5, Convert.ToDouble(row["Price"]));
            Assert.Equal(0.25, row["Rate"]);
            Assert.Equal(1L, Convert.ToInt64(row["Paid"]));
            Assert.StartsWith("2024-02-29 08:30:00", row["Day"].ToString());
        }

        [Fact]
        public void SqlPagingGivesThePageAskedFor()
        {
            Fill("Paged", 10);
            // Page size 3, page 2 gives rows (2−1)×3+1 to 2×3, that is Ids 4 to 6, as strings.
            // Page 5 would start at row 13, past the 10 rows, and gives an empty table that still
            // has both requested columns.
            DataTable page = clsSqlConn.sqlPaging("select Id, Name from Paged order by Id", 3, 2, new[] { "Id", "Name" }, true);
            Assert.Equal(new[] { "4", "5", "6" }, new[] { page.Rows[0]["Id"], page.Rows[1]["Id"], page.Rows[2]["Id"] });
            DataTable past = clsSqlConn.sqlPaging("select Id, Name from Paged order by Id", 3, 5, new[] { "Id", "Name" }, true);
            Assert.Empty(past.Rows);
            Assert.Equal(2, past.Columns.Count);
        }

        [Fact]
        public void GetTableTakesPageThenRowsAPage()
        {
            Fill("Served", 10);
            // GetTable takes the page first and the rows per page second: page 2 of 3 rows gives
            // Ids 4 to 6, ending at n6. A field may be qualified and aliased, with a leading
            // space.
            DataTable page = clsService.GetTable("Served order by Id", 2, 3, new[] { "Id", " Served.Name as Name" });
            Assert.Equal(3, page.Rows.Count);
            Assert.Equal("4", page.Rows[0]["Id"]);
            Assert.Equal("n6", page.Rows[2]["Name"]);
        }

        [Fact]
        public void RunProcedureEachOverload()
        {
            clsSqlConn.SQLNotReturn("create table Item (Id integer primary key, Name nvarchar(20))");
            clsSqlConn.SQLNotReturn("create procedure AddItem @Name nvarchar(20) as insert into Item (Name) values (@Name)");
            clsSqlConn.SQLNotReturn("create procedure GetItems @Min int, @Like nvarchar(20) as select Id, Name from Item where Id >= @Min order by Id");
            // AddItem runs with no table name. A schema-qualified name and a null entry in the
            // parameter array are both accepted.
            clsSqlConn.RunProcedure("AddItem", new IDataParameter[] { new SqlParameter("@Name", "a") });
            clsSqlConn.RunProcedure("dbo.AddItem", new IDataParameter[] { new SqlParameter("@Name", "b"), null });
            // Given a table name, RunProcedure returns a DataSet with a table of that name. The
            // overload below adds one more argument, 30.
            DataSet two = clsSqlConn.RunProcedure("GetItems", new IDataParameter[] { new SqlParameter("@Min", 1) }, "items");
            Assert.Equal(new object[] { "a", "b" }, new[] { two.Tables["items"].Rows[0]["Name"], two.Tables["items"].Rows[1]["Name"] });
            DataSet one = clsSqlConn.RunProcedure("GetItems", new IDataParameter[] { new SqlParameter("@Min", 2) }, "items", 30);
            Assert.Equal("b", one.Tables["items"].Rows[0]["Name"]);
            // An unknown procedure is expected to surface as SqlException.
            Assert.Throws<SqlException>(() => clsSqlConn.RunProcedure("NoSuchProcedure", new IDataParameter[0], "x"));
        }

        [Fact]
        public void InsertUpdateDeleteAndTheirSql()
        {
            clsSqlConn.SQLNotReturn("create table Person (Id int, Name nvarchar(20), Active bit)");
            string[] fields = { "Id", "Name", "Active" };
            // sqlValue turns raw text into SQL literals by .NET type name. Int32 stays bare,
            // String is quoted with any apostrophe doubled, and Boolean False becomes 0.
            string[] values = clsCommon.sqlValue(new[] { "1", "O'Neil", "False" }, new[] { "System.Int32", "System.String", "System.Boolean" });
            Assert.Equal(new[] { "1", "'O''Neil'", "0" }, values);
            // With true as the last argument the call answers the SQL text built from its
            // arguments; without it the call answers "ok".
            Assert.Equal("INSERT INTO Person (Id,Name,Active) VALUES ( 1,'O''Neil',0)", clsService.InsertTable(fields, values, "Person", true));
            Assert.Equal("ok", clsService.InsertTable(fields, values, "Person"));
            Assert.Equal("ok", clsService.InsertTable(fields, clsCommon.sqlValue(new[] { "2", "Li", "True" }, new[] { "System.Int32", "System.String", "System.Boolean" }), "Person"));
            // Values are passed already as literals, here a quoted string, and the where text is
            // appended as given.
            Assert.Equal("UPDATE Person SET Name='Wu' where Id=2", clsService.UpdateTable(new[] { "Name" }, new[] { "'Wu'" }, "where Id=2", "Person", true));
            Assert.Equal("ok", clsService.UpdateTable(new[] { "Name" }, new[] { "'Wu'" }, "where Id=2", "Person"));
            // This GetTable overload takes a result table name, a table with a where clause, and
            // the field list.
            Assert.Equal("Wu", clsService.GetTable("p", "Person where Id=2", "Name").Tables["p"].Rows[0][0]);
            // A field and a value list build an IN list; the overload with only a table builds a
            // delete of every row.
            Assert.Equal("DELETE FROM Person WHERE Id IN(1)", clsService.DeleteTable("Id", "1", "Person", true));
            Assert.Equal("ok", clsService.DeleteTable("Id", "1", "Person"));
            // CountTable answers the count as text. After Id 1 is deleted, one row remains.
            Assert.Equal("1", clsCommon.CountTable("c", "Person", "", "Id"));
            Assert.Equal("DELETE FROM Person", clsService.DeleteTable("Person", true));
            Assert.Equal("ok", clsService.DeleteTable("Person"));
            Assert.Equal("0", clsCommon.CountTable("c", "Person", "", "Id"));
        }

        [Fact]
        public void CountTableWithWhere()
        {
            Fill("Counted", 10);
            // Ids 1 to 10 with Id > 3 leaves 4 to 10, seven rows.
            Assert.Equal("7", clsCommon.CountTable("cnt", "Counted", "where Id > 3", "Id"));
        }

        [Fact]
        public void RtnAutoIdGivesTheNextNumber()
        {
            clsSqlConn.SQLNotReturn("create table AutoT (Code nvarchar(10))");
            foreach (string code in new[] { "AB0003", "AB0007", "XY0009" })
                Rows("insert into AutoT values (@c)", new SqlParameter("@c", code));
            // The highest code with the prefix is found, one is added, and the number is
            // zero-padded to a total length of 6. AB0007 is the largest AB code, so AB0008, and
            // XY0009 does not count.
            Assert.Equal("AB0008", clsCommon.RtnAutoId("AutoT", "Code", "AB", 6, "", 0));
            // The condition keeps only AB0003, so the next code is AB0004.
            Assert.Equal("AB0004", clsCommon.RtnAutoId("AutoT", "Code", "AB", 6, "Code < 'AB0005'", 0));
            // With no code for the prefix, numbering starts at 1: CD0001.
            Assert.Equal("CD0001", clsCommon.RtnAutoId("AutoT", "Code", "CD", 6, "", 0));
        }

        [Fact]
        public void GetZyCodeReadsZySpell()
        {
            // Two characters are entered with values for Py_First and Zy_First.
            foreach (string[] row in new[] { new[] { "中", "z", "ㄓ" }, new[] { "文", "w", "ㄨ" } })
                Rows("insert into Zy_Spell (Chn_Name, Py_First, Zy_First) values (@c, @p, @z)", new SqlParameter("@c", row[0]), new SqlParameter("@p", row[1]), new SqlParameter("@z", row[2]));
            // Each input character adds one code character. A Latin letter is upper-cased, and a
            // listed character gives its Py_First in upper case, or its Zy_First when the third
            // argument is BIG5. The second argument caps the length, so abc with 2 gives AB.
            Assert.Equal("AZW", clsCommon.GetZyCode("a中文", 10, ""));
            Assert.Equal("ㄓㄨ", clsCommon.GetZyCode("中文", 10, "BIG5"));
            Assert.Equal("AB", clsCommon.GetZyCode("abc", 2, ""));
            // 字 has no row inserted here and adds nothing, so only 中 gives Z.
            Assert.Equal("Z", clsCommon.GetZyCode("中字", 10, ""));
        }
    }
}
