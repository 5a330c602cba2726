/*
 * Specializes the ModelObjectDB save and delete hooks for bill objects: each hook casts its
 * ModelObjectBase inputs to ModelObjectBill and delegates to that bill's own checks and handlers.
 * Before a save, new headers without a bill number get one from the bill, the header's number is
 * pushed down into inserted body objects at any depth, and updated headers have their time mark
 * checked. After a save, each distinct bill number gets one after-save call. Every hook reports
 * through a DBResult instead of throwing, and an unexpected exception, including a failed cast,
 * puts its full text into Message.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data;
using GarriFen.Comm;

namespace GarriFen.Core
{
    /// <summary>
    /// 业务数据操作基类
    /// </summary>
    public class ModelObjectDBBill : ModelObjectDB
    {

        #region 处理单据逻辑
        /// <summary>
        /// 删除之后的处理.(删除当前对象对应的数据库记录后调用)
        /// 为避免反射影响的系能,可对需要删除的类覆盖此方法
        /// </summary>
        /// <param name="modeldata"></param>
        /// <param name="db"></param>
        /// <param name="idbConn"></param>
        /// <param name="idbTran"></param>
        protected override DBResult AfterDeleteHandler(ModelObjectBase modeldata, Database db, IDbConnection idbConn, IDbTransaction idbTran)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            try
            {
                ModelObjectBill modbill = (ModelObjectBill)modeldata;
                String billNo = modbill.GetBillNoValue().ToString();
                // The bill's result becomes the return value. The ModelDbException thrown on
                // failure only routes control to the catch, which keeps the Message this result
                // already holds.
                dbr = modbill.AfterDeleteHandler(db, idbConn, idbTran);
                if (!dbr.Success)
                {
                    throw new ModelDbException(dbr.Message);
                }
            }
            catch (Exception ex)
            {
                dbr.Success = false;
                if (!(ex is ModelDbException))
                {
                    dbr.Message = ex.ToString();
                }
            }
            return dbr;
        }
        /// <summary>
        /// 保存之后的处理(保存当前对象对应的数据库记录后调用)
        /// 为避免反射影响的系能,可对需要删除的类覆盖此方法
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="db"></param>
        /// <param name="listCmd"></param>
        /// <returns></returns>
        protected override DBResult AfterSaveHandler(List<ModelObjectBase> dataList
            , Database db, IDbConnection idbConn, IDbTransaction idbTran
            , ref List<DbCommand> listCmd)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            // Holds the bill numbers already handled; a later object in dataList with the same
            // number is skipped.
            List<String> listBillNo = new List<string>();
            try
            {
                foreach (ModelObjectBase mob in dataList)
                {
                    ModelObjectBill modbill = (ModelObjectBill)mob;
                    String billNo = modbill.GetBillNoValue().ToString();
                    // Example: objects numbered A, A, B give two calls, one for the first A and
                    // one for B; the second A never reaches its bill's handler.
                    if (!listBillNo.Contains(billNo))
                    {
                        listBillNo.Add(billNo);
                        // listCmd is passed on by reference, so changes the bill's handler makes
                        // to it, including replacing the list, reach the caller. The first failed
                        // result ends the loop.
                        dbr = modbill.AfterSaveHandler(db, idbConn, idbTran, ref listCmd);
                        if (!dbr.Success)
                        {
                            throw new ModelDbException(dbr.Message);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dbr.Success = false;
                if (!(ex is ModelDbException))
                {
                    dbr.Message = ex.ToString();
                }
            }
            // With an empty dataList no handler runs and the result stays successful.
            return dbr;
        }
        /// <summary>
        /// 删除之前的处理(删除当前对象对应的数据库记录前调用)
        /// 为避免反射影响的系能,可对需要删除的类覆盖此方法
        /// </summary>
        /// <param name="modeldata"></param>
        /// <param name="db"></param>
        /// <param name="idbConn"></param>
        /// <param name="idbTran"></param>
        protected override DBResult BeforeDeleteHandler(ModelObjectBase modeldata, Database db, IDbConnection idbConn, IDbTransaction idbTran)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            try
            {
                ModelObjectBill modbill = (ModelObjectBill)modeldata;
                // The time-mark check runs first and gets no command list; if it fails, the bill's
                // delete hook never runs.
                dbr = modbill.CheckTimeMark(db, idbConn, idbTran, null);
                if (!dbr.Success)
                {
                    throw new ModelDbException(dbr.Message);
                }
                dbr = modbill.BeforeDeleteHandler(db, idbConn, idbTran);
                if (!dbr.Success)
                {
                    throw new ModelDbException(dbr.Message);
                }

            }
            catch (Exception ex)
            {
                dbr.Success = false;
                if (!(ex is ModelDbException))
                {
                    dbr.Message = ex.ToString();
                }
            }
            return dbr;
        }
        /// <summary>
        /// 保存之前的处理(保存当前对象对应的数据库记录前调用)
        /// 为避免反射影响的系能,可对需要删除的类覆盖此方法
        /// </summary>
        /// <param name="dataList"></param>
        /// <param name="db"></param>
        /// <param name="listCmd"></param>
        /// <returns></returns>
        protected override DBResult BeforeSaveHandler(List<ModelObjectBase> dataList
            , Database db, IDbConnection idbConn, IDbTransaction idbTran
            , ref List<DbCommand> listCmd)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            dbr.Message = "";
            try
            {
                String newno = "";
                foreach (ModelObjectBase mob in dataList)
                {
                    ModelObjectBill mobill = (ModelObjectBill)mob;
                    // Only inserted headers get a number; update and delete headers keep theirs,
                    // and an inserted header that already has a number keeps it too.
                    if (mobill.DbOperationType == DbOperationType.DbotIns)
                    {
                        newno = mobill.GetBillNoValue().ToString();
                        if (string.IsNullOrEmpty(newno))
                        {
                            // The number comes from the bill object itself and is written to the
                            // bill-number property before it is checked. An empty string or the
                            // value "*" then ends this handler with a failed result through a
                            // ModelDbException.
                            newno = mobill.GetNewBillNo(db);
                            mobill.SetPropertyValue(mobill.GetBillNoFieldName(), newno);
                            if (newno == "" || newno == "*")
                            {
                                throw new ModelDbException("取得单据号出现错误!");
                            }
                        }
                    }
                    // Runs for every header, whatever its operation, so bodies take the header's
                    // current number, including one assigned just above.
                    if (mob.BodyList != null)
                    foreach (List<ModelObjectBase> moblist in mob.BodyList)
                    {
                        dbr = SaveBodyListBillNo(moblist, mobill.GetBillNoValue().ToString());
                        if (!dbr.Success)
                        {
                            throw new ModelDbException(dbr.Message);
                        }
                    }
                    // Updated headers check their time mark and receive listCmd. A failed check
                    // returns its result at once, and the remaining objects are skipped.
                    if (mobill.DbOperationType == DbOperationType.DbotUpd)
                    {
                        dbr = mobill.CheckTimeMark(db, idbConn, idbTran, listCmd);
                        if (!dbr.Success)
                        {
                            return dbr;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                dbr.Success = false;
                if (!(ex is ModelDbException))
                {
                    dbr.Message = ex.ToString();
                }
            }
            return dbr;
        }
        #endregion
        /// <summary>
        /// 取单据号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="ywType"></param>
        /// <returns></returns>
        private String GetNewBillNo(Database db,String ywType)
        {
            // Calls the sSysGetBillNo stored procedure with bill type ywType and reads the number
            // back from the ps_BillNo output parameter, which is sized 20. Convert.ToString yields
            // an empty string when the output is null or DBNull.
            using (DbCommand dbc = db.GetStoredProcCommand("sSysGetBillNo"))
            {
                db.AddInParameter(dbc, "ps_BillType", DbType.String, ywType);
                db.AddOutParameter(dbc, "ps_BillNo", DbType.String, 20);
                db.ExecuteNonQuery(dbc);
                string strvalue = Convert.ToString(db.GetParameterValue(dbc, "ps_BillNo"));
                return strvalue;
            }
        }
        /// <summary>
        /// 保存单据单体,如果是新增则设置单据号
        /// </summary>
        /// <param name="modeldata"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        private DBResult SaveBodyBillNo(ModelObjectBase modeldata, string billNo)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            // Each body object must be a ModelObjectBill; any other type throws an
            // InvalidCastException, which the calling hook turns into a failed result.
            ModelObjectBill mobill = (ModelObjectBill)modeldata;
            // billNo is written only into objects being inserted. The method then recurses through
            // their body lists via SaveBodyListBillNo, so the number reaches every nested level,
            // depth first.
            if (mobill.DbOperationType == DbOperationType.DbotIns)
            {
                mobill.SetPropertyValue(mobill.GetBillNoFieldName(), billNo);
            }
            if (modeldata.BodyList != null)
            foreach (List<ModelObjectBase> moblist in modeldata.BodyList)
            {
                dbr = SaveBodyListBillNo(moblist, billNo);
                if (!dbr.Success)
                {
                    return dbr;
                }
            }
            return dbr;
        }
        /// <summary>
        /// 保存单据单体
        /// </summary>
        /// <param name="moblist"></param>
        /// <param name="billNo"></param>
        /// <returns></returns>
        private DBResult SaveBodyListBillNo(List<ModelObjectBase> moblist, string billNo)
        {
            DBResult dbr = new DBResult();
            dbr.Success = true;
            // An empty list returns success; otherwise each object is handled in order until one
            // fails.
            foreach (ModelObjectBase modelob in moblist)
            {
                dbr = SaveBodyBillNo(modelob, billNo);
                if (!dbr.Success)
                {
                    return dbr;
                }
            }
            return dbr;
        }
    }
}
