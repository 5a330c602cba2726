/*
 * Helpers that build bills, clear test rows and read single values straight from the database,
 * bypassing ModelObjectDB.
 */
using System.Collections.Generic;
using System.Data.Common;
using GarriFen.Comm;
using GarriFen.Core;
using GarriFen.Example;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GarriFen.Tests
{
    public static class TestDb
    {
        /// <summary>
        /// 新建一张表头及其表体(新增状态)
        /// </summary>
        public static OrderHead NewBill(string billNo, params int[] rowNos)
        {
            OrderHead head = new OrderHead { BillNo = billNo, Customer = "c", DbOperationType = DbOperationType.DbotIns };
            List<ModelObjectBase> bodies = new List<ModelObjectBase>();
            foreach (int rowNo in rowNos)
            {
                bodies.Add(new OrderBody { BillNo = billNo, RowNo = rowNo, Goods = "g" + rowNo, DbOperationType = DbOperationType.DbotIns });
            }
            // The bodies go in as one list, so callers reach them as BodyList[0].
            head.BodyList.Add(bodies);
            return head;
        }

        /// <summary>
        /// 删除测试单据留下的数据
        /// </summary>
        public static void Clean(string billNo)
        {
            // The prefix match clears this bill number and any longer numbers that start with it,
            // in both tables, in one command.
            Scalar("delete from t_order_head where BillNo like '" + billNo + "%'; delete from t_order_body where BillNo like '" + billNo + "%'");
        }

        /// <summary>
        /// 从数据库读取一个值
        /// </summary>
        public static object Scalar(string sql)
        {
            // Each call opens its own connection, and the SQL passes through the same convert
            // rewrite as production commands.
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
