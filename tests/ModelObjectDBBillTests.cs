using System;
using System.Collections.Generic;
using System.Data;
using GarriFen.Comm;
using GarriFen.Core;
using GarriFen.Example;
using Xunit;

namespace GarriFen.Tests
{
    public class ModelObjectDBBillTests
    {
        private static OrderHead NewBill(string ywType, params int[] rowNos)
        {
            // The empty bill number makes the save draw a new one for YwType. LoginUserCode shows
            // up in the after-save log.
            OrderHead head = TestDb.NewBill(string.Empty, rowNos);
            head.YwType = ywType;
            head.LoginUserCode = "u01";
            return head;
        }

        private static object Scalar(string sql, string billNo)
        {
            return TestDb.Scalar(sql + " where BillNo='" + billNo + "'");
        }

        [Fact]
        public void SaveNumbersNewBillsAndHandsTheNumberToTheirBodies()
        {
            // The first bill has a body nested two levels deep. The second has a null BodyList
            // under its body, so that branch must be skipped.
            OrderHead first = NewBill("TS", 1, 2);
            OrderBody nested = new OrderBody { RowNo = 3, DbOperationType = DbOperationType.DbotIns };
            first.BodyList[0][0].BodyList.Add(new List<ModelObjectBase> { nested });
            OrderHead second = NewBill("TS", 1);
            second.BodyList[0][0].BodyList = null;

            DBResult r = new ModelObjectDBBill().Save(new List<ModelObjectBase> { first, second });
            Assert.True(r.Success, r.Message);
            Assert.StartsWith("TS", first.BillNo);
            Assert.NotEqual(first.BillNo, second.BillNo);
            Assert.Equal(first.BillNo, nested.BillNo);
            // Three rows are expected: rows 1 and 2 plus the nested row 3, all under the first
            // bill's number.
            Assert.Equal(3L, Scalar("select count(*) from t_order_body", first.BillNo));
            // One log row proves the after-save hook ran once for this bill, with its type and
            // user.
            Assert.Equal("sMsSysAfterSave TS u01", Scalar("select group_concat(ProcName, ' ', YwType, ' ', UserCode) from tSysProcLog", first.BillNo));
        }

        [Fact]
        public void SaveRefusalsLeaveTheDatabaseUnchanged()
        {
            ModelObjectDBBill mdb = new ModelObjectDBBill();
            OrderHead head = NewBill("TS", 1);
            Assert.True(mdb.Save(head).Success);
            head.DbOperationType = DbOperationType.DbotUpd;
            head.BodyList.Clear();
            head.Customer = "first";
            Assert.True(mdb.Save(head).Success);

            // This update still carries the time mark read before the previous update, so the
            // check refuses it and Customer stays "first".
            head.Customer = "second";
            DBResult r = mdb.Save(head);
            Assert.False(r.Success);
            Assert.Equal("数据已被其他人修改!请刷新后重试!", r.Message);
            Assert.Equal("first", Scalar("select Customer from t_order_head", head.BillNo));

            // Type NO is refused during save, and the head row must not be written.
            OrderHead refused = NewBill("NO", 1);
            r = mdb.Save(refused);
            Assert.False(r.Success);
            Assert.Contains("不允许保存", r.Message);
            Assert.Equal(0L, Scalar("select count(*) from t_order_head", refused.BillNo));
        }

        [Fact]
        public void DeleteChecksTimeMarkAndRunsBothHooks()
        {
            ModelObjectDBBill mdb = new ModelObjectDBBill();
            OrderHead head = NewBill("TS", 1, 2);
            Assert.True(mdb.Save(head).Success);
            head.DbOperationType = DbOperationType.DbotUpd;
            head.BodyList = null;
            Assert.True(mdb.Save(head).Success);
            string bodies = "delete from t_order_body where BillNo='" + head.BillNo + "'";

            // The mark is stale after the update. The extra body delete runs in the same
            // transaction and is rolled back, so both rows remain.
            DBResult r = mdb.Delete(head, bodies);
            Assert.Equal("数据已被其他人修改!请刷新后重试!", r.Message);
            Assert.Equal(2L, Scalar("select count(*) from t_order_body", head.BillNo));

            // With the mark matching the stored row, the delete runs both hooks and removes head
            // and bodies.
            head.TimeMark = 1;
            r = mdb.Delete(head, bodies);
            Assert.True(r.Success, r.Message);
            Assert.Equal(0L, Scalar("select count(*) from t_order_head", head.BillNo));
            Assert.Equal(0L, Scalar("select count(*) from t_order_body", head.BillNo));
            // The log shows the two saves first, then the before-delete hook, then the
            // after-delete hook, in that order.
            Assert.Equal("sMsSysAfterSave,sMsSysAfterSave,sMsSysBeforeDelete,sMsSysAfterDelete",
                Scalar("select group_concat(ProcName order by Id) from tSysProcLog", head.BillNo));
        }

        [Fact]
        public void BillModelRules()
        {
            OrderHead head = new OrderHead();
            head.ModelUIStatus = "E";
            // A rejected status throws and leaves the earlier "E" in place.
            Assert.Throws<Exception>(() => head.ModelUIStatus = "X");
            Assert.Throws<Exception>(() => head.ModelUIStatus = "");
            Assert.Equal("E", head.ModelUIStatus);
            // Reading an unknown property gives null, but writing one throws with the name in
            // parentheses.
            Assert.Null(head.GetPropertyValue("NoSuch"));
            Exception e = Assert.Throws<Exception>(() => head.SetPropertyValue("NoSuch", 1));
            Assert.Contains("(NoSuch)", e.Message);
            Assert.Equal(DbType.Decimal, TypeConvertUtil.ConverTypeToDbType(typeof(decimal)));
            Assert.Equal(DbType.DateTime, TypeConvertUtil.ConverTypeToDbType(typeof(DateTime?)));
            Assert.Equal(DbType.String, TypeConvertUtil.ConverTypeToDbType(typeof(int)));
        }
    }
}
