/*
 * Runs ClsSqlHelper against the server named in the HXErp.ini that each WorkDir writes, so every
 * helper made inside a test uses that folder's settings. The tests create their own tables with
 * RunProc, then check that transactions keep or drop rows, that parameters, readers and byte-array
 * updates reach the table, and that each bad setting gives its own error.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace HX_Load.Tests
{
    public class ClsSqlHelperTests
    {
        static SqlParameter[] Value(ClsSqlHelper sql, int value)
        {
            return new[] { sql.MakeInParam("@v", SqlDbType.Int, 0, value) };
        }

        [Fact]
        public void RolledBackWorkIsGoneAndCommittedWorkStays()
        {
            using (new WorkDir())
            {
                ClsSqlHelper sql = new ClsSqlHelper();
                string sErr = "";
                // The image column is there for CreateCommand, which fills @FileList with the
                // bytes passed.
                sql.RunProc("create table Tran1 (v int, data image)");
                sql.BeginTran();
                sql.RunProcReturn("insert into Tran1 (v) values (@v)", Value(sql, 1), "t");
                sql.RollBack();
                sql.BeginTran();
                sql.RunProcReturn("insert into Tran1 (v) values (@v)", Value(sql, 2), "t");
                // The byte-array command and the reader join the open transaction.
                Assert.True(sql.CreateCommand("update Tran1 set data = @FileList", new byte[] { 7 }, ref sErr), sErr);
                // Inside the transaction the reader sees the uncommitted row. The using block
                // closes it before Commit, since a connection takes no other command while a
                // reader is open.
                using (SqlDataReader reader = sql.RunReader("select v from Tran1", "t", ref sErr))
                    Assert.True(reader.Read(), sErr);
                sql.Commit();
                DataTable rows = sql.RunProcReturn("select v, data from Tran1", "Tran1").Tables["Tran1"];
                // The int column is expected back as a long, 2L, beside the exact bytes written.
                Assert.Equal(new object[] { 2L, new byte[] { 7 } }, rows.Rows[0].ItemArray);
                // Only one row remains, because the insert of 1 was rolled back.
                Assert.Equal(1, rows.Rows.Count);
            }
        }

        [Fact]
        public void QueriesReadersAndByteArraysRun()
        {
            using (new WorkDir())
            {
                ClsSqlHelper sql = new ClsSqlHelper();
                string sErr = "";
                sql.RunProc("create table Query1 (v int, data image)");
                sql.RunProcReturn("insert into Query1 (v) values (@v)", Value(sql, 3), "q");
                sql.RunProcReturn("insert into Query1 (v) values (@v)", Value(sql, 4), "q");
                // There is no where clause, so both rows get the bytes.
                Assert.True(sql.CreateCommand("update Query1 set data = @FileList", new byte[] { 9, 8 }, ref sErr), sErr);

                // Only the v = 4 row matches, and Assert.Single checks that the filter picked
                // exactly one row.
                DataTable rows = sql.RunProcReturn("select data from Query1 where v = @v", Value(sql, 4), "q").Tables["q"];
                Assert.Equal(new byte[] { 9, 8 }, Assert.Single(rows.Rows.Cast<DataRow>())["data"]);
                using (SqlDataReader reader = sql.RunReader("select v from Query1 order by v", "q", ref sErr))
                {
                    Assert.True(reader.Read(), sErr);
                    Assert.Equal(3L, reader["v"]);
                }
            }
        }

        [Fact]
        public void WrongSettingsAreReported()
        {
            using (WorkDir dir = new WorkDir())
            {
                // With an empty server name, CheckOpen and RunProc both throw the same message.
                dir.Erp("", "HXErp", WorkDir.Password);
                Assert.Equal("错误的服务器名!", Assert.Throws<Exception>(() => new ClsSqlHelper().CheckOpen()).Message);
                Assert.Equal("错误的服务器名!", Assert.Throws<Exception>(() => new ClsSqlHelper().RunProc("select 1")).Message);
                // Only a Server key remains, so the missing database is reported next.
                dir.Write("HXErp.ini", "[Erp]\nServer=" + WorkDir.Server + "\n");
                Assert.Equal("错误的数据库名!", Assert.Throws<Exception>(() => new ClsSqlHelper().CheckOpen()).Message);
                // A wrong password lets the server's own login error through, followed by the
                // server and database names joined with commas.
                dir.Erp(WorkDir.Server, "HXErp", "wrong");
                string message = Assert.Throws<Exception>(() => new ClsSqlHelper().CheckOpen()).Message;
                // Mono's SqlException message repeats the server's message before its list of errors.
                Assert.StartsWith("Login failed for user 'sa'.", message);
                Assert.EndsWith("Login failed for user 'sa'.," + WorkDir.Server + ",HXErp", message);
                dir.Erp(WorkDir.Server, "HXErp", WorkDir.Password);
                Assert.True(new ClsSqlHelper().CheckOpen());
            }
        }
    }
}
