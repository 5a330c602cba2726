using System.Collections.Generic;
using System.Data.Common;
using GarriFen.Core;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarriFen.Tests
{
    /// <summary>
    /// 测试用表头
    /// </summary>
    public class TestHead : ModelObjectBillHead
    {
        private string _billNo = string.Empty;
        private string _ywType;
        private string _memo;
        private decimal _timeMark;

        public TestHead()
        {
            TableName = "t_test_head";
        }

        [ModelDB(IsPrimary = true, MDBType = ModelDBOprationType.All)]
        public string BillNo
        {
            get { return _billNo; }
            set { _billNo = value; }
        }

        [ModelDB]
        public string YwType
        {
            get { return _ywType; }
            set { _ywType = value; }
        }

        [ModelDB]
        public string Memo
        {
            get { return _memo; }
            set { _memo = value; }
        }

        public decimal TimeMark
        {
            get { return _timeMark; }
            set { _timeMark = value; }
        }
    }

    /// <summary>
    /// 测试用表体
    /// </summary>
    public class TestBody : ModelObjectBillBody
    {
        private string _billNo = string.Empty;
        private int _rowNo;
        private string _item;

        public TestBody()
        {
            TableName = "t_test_body";
        }

        [ModelDB(IsPrimary = true, MDBType = ModelDBOprationType.All)]
        public string BillNo
        {
            get { return _billNo; }
            set { _billNo = value; }
        }

        [ModelDB(IsPrimary = true, MDBType = ModelDBOprationType.All)]
        public int RowNo
        {
            get { return _rowNo; }
            set { _rowNo = value; }
        }

        [ModelDB]
        public string Item
        {
            get { return _item; }
            set { _item = value; }
        }
    }

    public static class TestDb
    {
        /// <summary>
        /// 新建一张表头及其表体(新增状态)
        /// </summary>
        public static TestHead NewBill(string billNo, params int[] rowNos)
        {
            TestHead head = new TestHead { BillNo = billNo, Memo = "m", DbOperationType = GarriFen.Comm.DbOperationType.DbotIns };
            List<ModelObjectBase> bodies = new List<ModelObjectBase>();
            foreach (int rowNo in rowNos)
            {
                bodies.Add(new TestBody { BillNo = billNo, RowNo = rowNo, Item = "i" + rowNo, DbOperationType = GarriFen.Comm.DbOperationType.DbotIns });
            }
            head.BodyList.Add(bodies);
            return head;
        }

        /// <summary>
        /// 删除测试单据留下的数据
        /// </summary>
        public static void Clean(string billNo)
        {
            Scalar("delete from t_test_head where BillNo like '" + billNo + "%'; delete from t_test_body where BillNo like '" + billNo + "%'");
        }

        /// <summary>
        /// 从数据库读取一个值
        /// </summary>
        public static object Scalar(string sql)
        {
            Database db = DatabaseFactory.CreateDatabase();
            using (DbConnection conn = db.CreateConnection())
            {
                conn.Open();
                DbCommand cmd = db.GetSqlStringCommand(sql);
                cmd.Connection = conn;
                return cmd.ExecuteScalar();
            }
        }
    }
}
