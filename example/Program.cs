/*
 * Maps an order header and its body rows to the tables t_order_head and t_order_body, then runs a
 * console demo against them. The demo inserts one bill with two rows and updates the customer
 * twice. It then rereads the header's time mark from the database and deletes the bill. Every
 * step's DBResult is printed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using GarriFen.Comm;
using GarriFen.Core;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace GarriFen.Example
{
    /// <summary>
    /// 订单表头
    /// </summary>
    public class OrderHead : ModelObjectBillHead
    {
        #region 私有属性
        private string _billNo = string.Empty;
        private string _ywType;
        private string _customer;
        /// <summary>
        /// The time mark is the only header property without a ModelDB attribute.
        /// </summary>
        private decimal _timeMark;
        #endregion

        public OrderHead()
        {
            // The table names set here are also hard-coded in the SQL of ReadTimeMark and Main, so
            // a rename must change all three places.
            TableName = "t_order_head";
        }

        #region 公共属性
        /// <summary>
        /// 单据号
        /// </summary>
        [ModelDB(IsPrimary = true, MDBType = ModelDBOprationType.All)]
        public string BillNo
        {
            get { return _billNo; }
            set { _billNo = value; }
        }
        /// <summary>
        /// 业务类型
        /// </summary>
        [ModelDB]
        public string YwType
        {
            get { return _ywType; }
            set { _ywType = value; }
        }
        /// <summary>
        /// 客户
        /// </summary>
        [ModelDB]
        public string Customer
        {
            get { return _customer; }
            set { _customer = value; }
        }
        /// <summary>
        /// 时间戳
        /// </summary>
        public decimal TimeMark
        {
            get { return _timeMark; }
            set { _timeMark = value; }
        }
        #endregion
    }

    /// <summary>
    /// 订单表体
    /// </summary>
    public class OrderBody : ModelObjectBillBody
    {
        #region 私有属性
        private string _billNo = string.Empty;
        private int _rowNo;
        private string _goods;
        #endregion

        public OrderBody()
        {
            TableName = "t_order_body";
        }

        #region 公共属性
        /// <summary>
        /// 单据号
        /// </summary>
        [ModelDB(IsPrimary = true, MDBType = ModelDBOprationType.All)]
        public string BillNo
        {
            get { return _billNo; }
            set { _billNo = value; }
        }
        /// <summary>
        /// 行号
        /// </summary>
        [ModelDB(IsPrimary = true, MDBType = ModelDBOprationType.All)]
        public int RowNo
        {
            // BillNo and RowNo are both marked primary, so a body row is identified by the pair,
            // such as bill X row 2.
            get { return _rowNo; }
            set { _rowNo = value; }
        }
        /// <summary>
        /// 商品
        /// </summary>
        [ModelDB]
        public string Goods
        {
            get { return _goods; }
            set { _goods = value; }
        }
        #endregion
    }

    class Program
    {
        /// <summary>
        /// Prints each step's outcome on one line, as "label: Success=True Message=...".
        /// </summary>
        static void Print(string step, DBResult result)
        {
            Console.WriteLine(step + ": Success=" + result.Success + " Message=" + result.Message);
        }

        /// <summary>
        /// 刷新表头的时间戳
        /// </summary>
        static decimal ReadTimeMark(string billNo)
        {
            Database db = DatabaseFactory.CreateDatabase();
            using (DbConnection conn = db.CreateConnection())
            {
                conn.Open();
                // The bill number is passed as a parameter. This query has no convert(bigint, …)
                // text, so the command factory leaves it unchanged.
                DbCommand cmd = db.GetSqlStringCommand("select TimeMark from t_order_head where BillNo=@BillNo");
                cmd.Connection = conn;
                db.AddInParameter(cmd, "BillNo", DbType.String, billNo);
                // ExecuteScalar returns null when no header row matches, and Convert.ToDecimal
                // turns that into 0. A NULL TimeMark comes back as DBNull, and converting it
                // throws.
                return Convert.ToDecimal(cmd.ExecuteScalar());
            }
        }

        static void Main()
        {
            ModelObjectDBBill mdb = new ModelObjectDBBill();
            OrderHead head = new OrderHead { YwType = "SO", Customer = "张三", LoginUserCode = "admin", LoginUserName = "管理员" };
            head.DbOperationType = DbOperationType.DbotIns;
            head.BodyList.Add(new List<ModelObjectBase>
            {
                new OrderBody { RowNo = 1, Goods = "铅笔", DbOperationType = DbOperationType.DbotIns },
                new OrderBody { RowNo = 2, Goods = "橡皮", DbOperationType = DbOperationType.DbotIns }
            });
            Print("新增单据", mdb.Save(head));
            Console.WriteLine("单据号: " + head.BillNo);

            // The two rows added for the insert are removed from the list before the header is
            // switched to update.
            head.BodyList.Clear();
            head.DbOperationType = DbOperationType.DbotUpd;
            head.Customer = "李四";
            Print("修改表头", mdb.Save(head));

            head.Customer = "王五";
            // TimeMark is not reread before this save, unlike before the delete.
            Print("以旧时间戳修改", mdb.Save(head));

            // Loads the stored time mark into the header so the delete carries the value currently
            // in the table.
            head.TimeMark = ReadTimeMark(head.BillNo);
            // The second argument deletes every body row of this bill by its number.
            Print("删除单据", mdb.Delete(head, "delete from t_order_body where BillNo='" + head.BillNo + "'"));
        }
    }
}
