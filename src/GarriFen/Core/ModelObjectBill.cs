/*
 * Adds bill behaviour on top of the SQL-generating base. Bill number, time mark and business-type
 * values are read by reflection through overridable property-name methods. An
 * optimistic-concurrency check compares the stored time mark with the object's own. Fixed stored
 * procedures are called after save, before delete and after delete. An empty time-mark or
 * business-type name switches the related check or procedure off. Headers add the logged-in user's
 * details, which the procedure call passes on, and TypeConvertUtil maps property types to DbType
 * for parameters built here and in ModelObjectDB.
 */
using System;
using System.Collections.Generic;
using System.Text;
using GarriFen;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Reflection;
using System.Linq;
using GarriFen.Comm;


namespace GarriFen.Core
{
    public abstract class ModelObjectBill : ModelObjectBase
    {
        #region 成员BillNo
        /// <summary>
        /// Overridable so a derived bill can keep its number under another property; GetBillNoValue
        /// and the procedure call read it by this name.
        /// </summary>
        public virtual string GetBillNoFieldName()
        {
            return "BillNo";
        }

        /// <summary>
        /// Yields null when the named property does not exist, since GetPropertyValue swallows
        /// lookup failures.
        /// </summary>
        public virtual object GetBillNoValue()
        {
            return this.GetPropertyValue(GetBillNoFieldName());
        }
        #endregion

        #region 成员TimeMark
        /// <summary>
        /// Names the property holding the row version read back by CheckTimeMark; returning empty
        /// turns that check off, as bill bodies do.
        /// </summary>
        public virtual string GetTimeMarkFieldName()
        {
            return "TimeMark";
        }

        /// <summary>
        /// Reads the stored time mark of this row, keyed by the Edit-flagged primary properties,
        /// and compares it with the value this object carries. A mismatch gives a failed result
        /// asking the user to refresh. The query runs on the caller's connection and transaction
        /// and is added to listCmd when one is given.
        /// </summary>
        public virtual DBResult CheckTimeMark(Database db, IDbConnection idbConn, IDbTransaction
             idbTran, List<DbCommand> listCmd)
        {
            DBResult result = new DBResult() { Success = true, Message = "" };

            string sTimeMarkFieldName = this.GetTimeMarkFieldName();
            if (!string.IsNullOrEmpty(sTimeMarkFieldName))
            {
                // Only objects with the default operation type or marked for delete are checked;
                // every other type returns success at once.
                if (this.DbOperationType != default(DbOperationType) && this.DbOperationType != DbOperationType.DbotDel)
                {
                    return result;
                }

                string fldName = string.Empty;
                string paraName = string.Empty;
                DbCommand cmd = null;

                StringBuilder sbSql = new StringBuilder();
                StringBuilder sbWhere = new StringBuilder();
                // The SQL converts the column to bigint so Convert.ToDecimal below can compare it
                // numerically with the object's own value.
                sbSql.Append("select  convert(bigint ," + sTimeMarkFieldName + ") from " + this.TableName);
                sbSql.Append(" where ");
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
                foreach (PropertyDescriptor p in pdc)
                {
                    foreach (Attribute a in p.Attributes)
                    {
                        if (a is ModelDBAttribute)
                        {
                            ModelDBAttribute adb = (ModelDBAttribute)a;
                            if ((adb.MDBType & ModelDBOprationType.Edit) == ModelDBOprationType.Edit)
                            {
                                fldName = adb.UpdFieldName == string.Empty ? p.Name : adb.UpdFieldName;
                                paraName = adb.UpdParamName == string.Empty ? p.Name : adb.UpdParamName;
                                if (adb.IsPrimary)
                                {
                                    if (sbWhere.Length != 0)
                                        sbWhere.Append(" and ");

                                    sbWhere.Append(fldName + "=@" + paraName);
                                }
                            }
                        }
                    }
                }

                sbSql.Append(sbWhere.ToString());
                cmd = db.GetSqlStringCommand(sbSql.ToString());
                cmd.Connection = (DbConnection)idbConn;
                cmd.Transaction = (DbTransaction)idbTran;


                // A second pass over the same properties adds one input parameter per key column,
                // matching the @names placed in the where clause, typed through TypeConvertUtil.
                foreach (PropertyDescriptor p in pdc)
                {
                    foreach (Attribute a in p.Attributes)
                    {
                        if (a is ModelDBAttribute)
                        {
                            ModelDBAttribute adb = (ModelDBAttribute)a;
                            if ((adb.MDBType & ModelDBOprationType.Edit) == ModelDBOprationType.Edit)
                            {
                                fldName = adb.UpdFieldName == string.Empty ? p.Name : adb.UpdFieldName;
                                paraName = adb.UpdParamName == string.Empty ? p.Name : adb.UpdParamName;
                                if (adb.IsPrimary)
                                {
                                    {
                                        paraName = adb.UpdParamName == string.Empty ? p.Name : adb.UpdParamName;

                                        DbType paraType = TypeConvertUtil.ConverTypeToDbType(p.PropertyType);

                                        db.AddInParameter(cmd, "@" + paraName, paraType, p.GetValue(this));
                                    }
                                }
                            }
                        }
                    }
                }



                if (listCmd != null)
                {
                    listCmd.Add(cmd);
                }
                // When no row matches, ExecuteScalar returns null and Convert.ToDecimal turns it
                // into 0, so a vanished row compares as time mark 0.
                object oTimeMark = cmd.ExecuteScalar();
                object oOrgTimeMark = this.GetPropertyValue(GetTimeMarkFieldName());
                // E.g. a loaded mark of 1005 against a stored mark of 1007 fails the result; equal
                // values leave Success true.
                if (Convert.ToDecimal(oTimeMark) != Convert.ToDecimal(oOrgTimeMark))//时间戳不一样，有其他操作正在修改，取消
                {
                    result.Success = false;
                    result.Message = "数据已被其他人修改!请刷新后重试!";
                }
            }

            return result;
        }

        #endregion

        #region 成员YwType
        /// <summary>
        /// An empty name makes ProcedureHandlerComm skip its stored procedure and report success.
        /// </summary>
        public virtual string GetYwTypeFieldName()
        {
            return "YwType";
        }
        #endregion

        #region 成员OrgCode
        public virtual string GetOrgCode()
        {
            return "OrgCode";
        }
        #endregion

        #region 保存后操作
        /// <summary>
        /// Runs the after-save procedure inside the caller's transaction; a failure comes back as
        /// Success false rather than as an exception.
        /// </summary>
        public virtual DBResult AfterSaveHandler(Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd)
        {
            string prcName = "sMsSysAfterSave";
            return this.ProcedureHandlerComm(db, idbConn, idbTran, prcName);
        }
        #endregion

        #region 删除前操作
        /// <summary>
        /// Runs the before-delete procedure in the caller's transaction, returning its outcome
        /// without throwing.
        /// </summary>
        public virtual DBResult BeforeDeleteHandler(Database db, IDbConnection idbConn, IDbTransaction idbTran)
        {
            string prcName = "sMsSysBeforeDelete";
            return this.ProcedureHandlerComm(db, idbConn, idbTran, prcName);
        }

        #endregion

        #region 删除后操作
        /// <summary>
        /// Runs the after-delete procedure in the caller's transaction, returning its outcome
        /// without throwing.
        /// </summary>
        public virtual DBResult AfterDeleteHandler(Database db, IDbConnection idbConn, IDbTransaction idbTran)
        {
            string prcName = "sMsSysAfterDelete";
            return this.ProcedureHandlerComm(db, idbConn, idbTran, prcName);
        }
        #endregion

        #region 新增
        /// <summary>
        /// 获取新单据编号
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public virtual string GetNewBillNo(Database db)
        {
            // Asks the sSysGetBillNo procedure for the next number for this bill's business type,
            // read back from a 20-character output parameter. A missing business-type value makes
            // the ToString call throw.
            using (DbCommand cmd = db.GetStoredProcCommand("sSysGetBillNo"))
            {
                db.AddInParameter(cmd, "ps_BillType", DbType.String, this.GetPropertyValue(this.GetYwTypeFieldName()).ToString());
                db.AddOutParameter(cmd, "ps_BillNo", DbType.String, 20);
                db.ExecuteNonQuery(cmd);
                return Convert.ToString(db.GetParameterValue(cmd, "ps_BillNo"));
            }
        }

        #endregion

        protected ModelObjectBill()
        {

        }

        /// <summary>
        /// Looks up a public instance property on the runtime type by reflection; a missing
        /// property or any exception from the getter yields null, so a null value and a missing
        /// property look the same to callers.
        /// </summary>
        public object GetPropertyValue(string propertyname)
        {
            try
            {
                PropertyInfo pf = this.GetType().GetProperty(propertyname);

                if (pf == null)
                {
                    return null;
                }
                else
                {
                    return pf.GetValue(this, null);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A missing property makes GetProperty return null, and the resulting
        /// NullReferenceException is rethrown as an Exception naming the type and property. Other
        /// errors, such as a value of the wrong type, pass through unchanged; otherwise it returns
        /// true.
        /// </summary>
        public bool SetPropertyValue(string propertyname, object value)
        {
            bool returnValue;
            Type reflectType = null;
            try
            {
                reflectType = this.GetType();
                reflectType.GetProperty(propertyname).SetValue(this, value, null);
                returnValue = true;
            }
            catch (NullReferenceException e)
            {
                throw new Exception(reflectType.ToString() + "中没有(" + propertyname + ")属性!错误信息:" + e.ToString());
            }

            return returnValue;
        }

        /// <summary> 
        /// 调用存储过程处理 			
        /// 存储过程必须包含以下参数
        /// ps_BillNo  				varchar(20),--单据编号
        /// ps_YwType  				varchar(20),--业务类型
        /// ps_UserCode  			varchar(20) = '',--操作用户
        /// ps_UserName  			--操作用户名称
        /// pi_Result        		Int Output,--操作结果 返回1为成功 其他失败
        /// ps_Message        		Varchar(8000) Output--信息
        /// </summary> 
        private DBResult ProcedureHandlerComm(Database db, IDbConnection idbConn, IDbTransaction idbTran, string prcName)
        {
            // Calls the named procedure with bill number, business type and user details, then
            // reads pi_Result, where 1 means success, and ps_Message. Bills with an empty business
            // type skip the call and succeed. Any error ends as Success false: the procedure's own
            // message is kept, while other exceptions replace it with their full text.
            DBResult result = new DBResult();
            result.Success = true;
            string ptypefieldname = this.GetYwTypeFieldName();
            string ywType = Convert.ToString(this.GetPropertyValue(ptypefieldname));
            if (string.IsNullOrEmpty(ywType))
            {
                result.Success = true;
                result.Message = "不需要处理";
                return result;
            }
            try
            {

                DbCommand cmd = db.GetStoredProcCommand(prcName);//存储过程名
                cmd.Connection = (DbConnection)idbConn;
                cmd.Transaction = (DbTransaction)idbTran;
                //参数在很好列,依次按以下顺序:输入,输入输出,输出,返回值
                cmd.Parameters.Clear();
                // A bill with no bill-number value makes ToString throw, which the catch below
                // turns into a failed result.
                db.AddInParameter(cmd, "ps_BillNo", System.Data.DbType.String, this.GetPropertyValue(this.GetBillNoFieldName()).ToString());
                db.AddInParameter(cmd, "ps_YwType", System.Data.DbType.String, ywType);


                decimal userId = 0;
                string userCode = string.Empty;
                string userName = string.Empty;
                // Only header objects carry user details; any other bill sends an empty user code
                // and name.
                if (this is ModelObjectBillHead)
                {
                    ModelObjectBillHead mo = (ModelObjectBillHead)this;
                    userId = mo.LoginUserID;
                    userCode = mo.LoginUserCode;
                    userName = mo.LoginUserName;
                }


                db.AddInParameter(cmd, "ps_UserCode", System.Data.DbType.String, userCode);
                db.AddInParameter(cmd, "ps_UserName", System.Data.DbType.String, userName);

                db.AddOutParameter(cmd, "pi_Result", System.Data.DbType.Int32, 32);
                db.AddOutParameter(cmd, "ps_Message", System.Data.DbType.String, 2000);
                cmd.ExecuteNonQuery();

                // Any pi_Result other than 1 counts as failure.
                result.Success = Convert.ToInt32(db.GetParameterValue(cmd, "pi_Result")) == 1 ? true : false;
                result.Message = Convert.ToString(db.GetParameterValue(cmd, "ps_Message"));
                if (!result.Success)//如果处理出错
                {
                    // Thrown so the catch below marks failure while keeping the procedure's
                    // message.
                    throw new ModelDbException(result.Message);
                }

            }
            catch (Exception e)
            {

                result.Success = false;
                if (!(e is ModelDbException))
                    result.Message = e.ToString();
            }
            return result;
        }
    }

    /// <summary>
    /// 表头 
    /// </summary>
    public abstract class ModelObjectBillHead : ModelObjectBill
    {
        protected ModelObjectBillHead() { }

		/// <summary>
		/// Set by the caller before saving; ProcedureHandlerComm passes the code and name to the
		/// bill procedures.
		/// </summary>
		private decimal loginUserID;
		/// <summary> 
		/// 登录用户ID
		/// </summary> 
		public decimal LoginUserID
		{
			get { return loginUserID; }
			set { loginUserID = value; }
		}

		private string loginUserCode;
		/// <summary> 
		/// 登录用户代码
		/// </summary> 
		public string LoginUserCode
		{
			get { return loginUserCode; }
			set { loginUserCode = value; }
		}

		private string loginUserName;
		/// <summary> 
		/// 登录用户名称
		/// </summary> 
		public string LoginUserName
		{
			get { return loginUserName; }
			set { loginUserName = value; }
		}
        /// <summary>
        /// Starts as "0"; the setter accepts only "0", "I", "E" or "D" and throws for anything
        /// else, including null.
        /// </summary>
        private string _modelUIStatus = "0";
        public string ModelUIStatus
        {
            get { return _modelUIStatus; }
            set
            {
                string[] strs = new string[] { "0", "I", "E", "D" };
                int count = strs.Where(s => s == value).Count();
                if (count == 0)
                {
                    throw new Exception("ModelUIStatus的值不合法!");
                }
                _modelUIStatus = value;
 
            }
        }
    }

    public class TypeConvertUtil
    {
        /// <summary>
        /// Maps string, DateTime, nullable DateTime and decimal to their DbType; every other type,
        /// e.g. int or bool, falls back to DbType.String.
        /// </summary>
        public static DbType ConverTypeToDbType(Type type)
        {
            if (type == typeof(string))
            {
                return DbType.String;
            }
            if (type == typeof(DateTime))
            {
                return DbType.DateTime;
            }
            if (type == typeof(DateTime?))
            {
                return DbType.DateTime;
            }
            if (type == typeof(decimal  ))
            {
                return DbType.Decimal;
            }
            else
                return DbType.String;
        }
    }
}
