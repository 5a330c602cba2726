/*
 * Runs ModelObjectDB and the attribute-driven SQL generators against a real database and the log
 * file, checking the rows left behind after each save or delete. NamedModel exercises how ModelDB
 * attributes pick field and parameter names, and TestDb builds bills, clears them and reads values
 * back. Each database test first clears its own bill number, so reruns start from an empty state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarriFen.Comm;
using GarriFen.Core;
using GarriFen.Example;
using GarriFen.Logging;
using Xunit;

namespace GarriFen.Tests
{
    public class ModelObjectDBTests
    {
        /// <summary>
        /// 插入、修改只用各自标记的字段, 修改与删除以主键为条件
        /// </summary>
        public class NamedModel : ModelObjectBase
        {
            private string _code;
            private string _memo;
            private string _maker;

            [ModelDB(IsPrimary = true, InsFieldName = "f_code", InsParamName = "p_code", UpdFieldName = "f_code", UpdParamName = "u_code")]
            public string Code
            {
                get { return _code; }
                set { _code = value; }
            }

            [ModelDB(UpdFieldName = "f_memo")]
            public string Memo
            {
                get { return _memo; }
                set { _memo = value; }
            }

            [ModelDB(MDBType = ModelDBOprationType.Insert)]
            public string Maker
            {
                get { return _maker; }
                set { _maker = value; }
            }
        }

        /// <summary>
        /// Counts the rows in the given table that carry this bill number, converting the driver's
        /// count result to long.
        /// </summary>
        private static long Count(string table, string billNo)
        {
            return Convert.ToInt64(TestDb.Scalar("select count(*) from " + table + " where BillNo='" + billNo + "'"));
        }

        [Fact]
        public void SaveInsertsUpdatesAndDeletesHeadWithBodies()
        {
            TestDb.Clean("SAVE");
            ModelObjectDB mdb = new ModelObjectDB();
            OrderHead head = TestDb.NewBill("SAVE", 1, 2);
            // The second body gets a null child list, so the save must handle a body with no
            // nested list.
            head.BodyList[0][1].BodyList = null;
            DBResult r = mdb.Save(head);
            Assert.True(r.Success, r.Message);
            Assert.Equal(2, Count("t_order_body", "SAVE"));

            // Marking rows update or delete on the same objects drives the second save: the head
            // and the first body are updated and the second body is removed, leaving only "x".
            head.DbOperationType = DbOperationType.DbotUpd;
            head.Customer = "changed";
            head.BodyList[0][0].DbOperationType = DbOperationType.DbotUpd;
            ((OrderBody)head.BodyList[0][0]).Goods = "x";
            head.BodyList[0][1].DbOperationType = DbOperationType.DbotDel;
            r = mdb.Save(new List<ModelObjectBase> { head });
            Assert.True(r.Success, r.Message);
            Assert.Equal("changed", TestDb.Scalar("select Customer from t_order_head where BillNo='SAVE'"));
            Assert.Equal("x", TestDb.Scalar("select group_concat(Goods) from t_order_body where BillNo='SAVE'"));

            // The head and its remaining body are both marked delete, so both tables should end
            // empty for this bill.
            head.DbOperationType = DbOperationType.DbotDel;
            head.BodyList[0][0].DbOperationType = DbOperationType.DbotDel;
            Assert.True(mdb.Save(head).Success);
            Assert.Equal(0, Count("t_order_head", "SAVE") + Count("t_order_body", "SAVE"));
        }

        [Fact]
        public void SaveRollsBackWhenABodyFails()
        {
            TestDb.Clean("DUP");
            // Both bodies use row number 1, so the second body insert fails; the head row must not
            // remain, which shows the head and bodies were rolled back together.
            DBResult r = new ModelObjectDB().Save(TestDb.NewBill("DUP", 1, 1));
            Assert.False(r.Success);
            Assert.Contains("保存出现异常!", r.Message);
            Assert.Equal(0, Count("t_order_head", "DUP"));
            Assert.Equal("没有输入任何需要修改的数据", new ModelObjectDB().Save((ModelObjectBase)null).Message);
        }

        [Fact]
        public void DeleteRunsExtraStatementsAndDeleteInOneTransaction()
        {
            TestDb.Clean("DEL");
            ModelObjectDB mdb = new ModelObjectDB();
            OrderHead head = TestDb.NewBill("DEL", 1);
            Assert.True(mdb.Save(head).Success);

            // The second extra statement names a missing table, so the whole delete fails and the
            // body removed by the first statement is still there.
            DBResult r = mdb.Delete(head, "delete from t_order_body where BillNo='DEL'", "delete from no_such_table");
            Assert.False(r.Success);
            Assert.Equal(1, Count("t_order_body", "DEL"));

            r = mdb.Delete(head, "delete from t_order_body where BillNo='DEL'");
            Assert.True(r.Success, r.Message);
            Assert.Equal(0, Count("t_order_head", "DEL") + Count("t_order_body", "DEL"));
            Assert.Equal("没有输入任何需要修改的数据", mdb.Delete(null).Message);
        }

        [Fact]
        public void SqlComesFromModelDBAttributes()
        {
            NamedModel m = new NamedModel { TableName = "t_named" };
            // Code takes its insert field and parameter from the attribute and Memo and Maker fall
            // back to their property names; the update sets only Memo through f_memo, leaves out
            // the insert-only Maker, and uses the primary key Code as the condition with parameter
            // u_code.
            Assert.Equal("Insert Into t_named (f_code,Memo,Maker )  Values (@p_code,@Memo,@Maker ) ", m.GenInsertSql());
            Assert.Equal("update t_named set f_memo=@Memo where f_code=@u_code", m.GenUpdateSql());
            Assert.Throws<NotSupportedException>(() => m.GenDeleteSql());
            Assert.Equal("delete from t_order_body where BillNo=@BillNo and RowNo=@RowNo", new OrderBody().GenDeleteSql());
        }

        [Fact]
        public void LoggingWritesMessageCategoryPriorityAndSeverity()
        {
            // The expected path is the logger's default, so this test assumes GARRIFEN_LOG is not
            // set.
            string file = Path.Combine(AppContext.BaseDirectory, "garrifen.log");
            LoggingUtil.Write("log-a", LoggingCategory.Trace, LoggingPriority.High);
            // Each line ends with severity, priority number, category and message, tab-separated;
            // High is written as 3 and Low as 1.
            Assert.EndsWith("\tInformation\t3\tTrace\tlog-a", File.ReadAllLines(file).Last());
            LoggingUtil.Write("log-b", LoggingCategory.General, LoggingPriority.Low, TraceEventType.Warning);
            Assert.EndsWith("\tWarning\t1\tGeneral\tlog-b", File.ReadAllLines(file).Last());

            // Saving an empty list counts as success and logs at priority 2.
            new ModelObjectDB().Save(new List<ModelObjectBase>());
            Assert.EndsWith("\tInformation\t2\tGeneral\t数据保存成功", File.ReadAllLines(file).Last());
            // Deleting a NamedModel fails because its delete SQL throws, and the exception is
            // logged at Error.
            new ModelObjectDB().Delete(new NamedModel { TableName = "t_named" });
            Assert.Contains("\tError\t2\tGeneral\tSystem.NotSupportedException", File.ReadAllLines(file).Last());
        }
    }
}
