/*
 * Saves and deletes model objects inside one database transaction per call, using the SQL each
 * object generates and parameters filled from its attributed properties. Save runs the before-save
 * hook, then each object's own row followed by its BodyList groups recursively, then the
 * after-save hook. It commits only if every step succeeds and rolls back on the first failure.
 * Delete runs its hooks, any extra SQL strings and the object's delete statement the same way. The
 * hooks are virtual and succeed by default, so derived classes can add checks there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using GarriFen.Comm;

namespace GarriFen.Core
{
	public class ModelObjectDB : IModelObjectDB
    {
        /// <summary>
        /// 处理DB层多个ModelObjectBase对象
        /// </summary>
        /// <param name="dataList"></param>
        /// <returns></returns>
        public DBResult Save(List<ModelObjectBase> dataList)
        {
            // Starts as a failure; each step replaces it, and a ModelDbException leaves the
            // failing step's message in place for the caller.
            DBResult helper=new DBResult ();
            helper.Success = false;
            helper.Message = "保存数据出错";
			// Every command made during the save is collected here so the finally block can
			// dispose it, whether the transaction commits or not.
			List<DbCommand> listCmd = new List<DbCommand>();		
			// With no name given, Enterprise Library's CreateDatabase uses the configured default
			// database.
			Database db = DatabaseFactory.CreateDatabase();
            using (DbConnection idbConn = db.CreateConnection())
            {
                idbConn.Open();
				DbTransaction idbTran = idbConn.BeginTransaction();

				try
				{
					helper = this.BeforeSaveHandler(dataList, db, idbConn, idbTran, ref listCmd );
					if (!helper.Success)
						throw new ModelDbException(helper.Message);
					
					// Objects are saved in list order; the first failure stops the loop and rolls
					// back everything already written.
					foreach(ModelObjectBase data in dataList)
					{
						helper = this.SaveHeadAndBodyList(listCmd,db,idbConn, idbTran,data);
                        if (!helper.Success)
                            throw new ModelDbException(helper.Message);
                    }

					helper=this.AfterSaveHandler(dataList, db, idbConn, idbTran,ref listCmd  );
					if (!helper.Success)
						throw new ModelDbException(helper.Message);
					
					// Reached only when the before hook, every object and the after hook have all
					// succeeded.
					idbTran.Commit();		

					helper.Success = true;
					helper.Message = "数据保存成功";
                    Logging.LoggingUtil.Write(helper.Message, Logging.LoggingCategory.General, Logging.LoggingUtil.EmTraceEventType.TraceEventTypeInformation);
					return helper;
				}
				catch(Exception e)
				{
					// Undoes everything written in this call; the message becomes the full
					// exception text unless the exception already carries a step's message.
					idbTran.Rollback();
					 helper.Success = false;					
					if (!(e is ModelDbException))
						helper.Message = e.ToString();
                    
                   Logging.LoggingUtil.Write(e.ToString(), Logging.LoggingCategory.General, Logging.LoggingUtil.EmTraceEventType.TraceEventTypeError);
					return helper ;
				}				            
                finally
                {
					foreach(DbCommand cmd in listCmd)
					{
						if (cmd!=null)
						{
							cmd.Dispose();
						}
					}
                    idbConn.Close();
                }
            }
        }

        /// <summary>
        /// 新增，修改，删除单个数据对象
        /// </summary>
        /// <param name="modData"></param>
        /// <returns></returns>
        public DBResult Save(ModelObjectBase modData)
        {
            // A null object fails at once without opening a connection; otherwise it is wrapped in
            // a one-item list and saved like a batch.
            DBResult helper=new DBResult ();
            if (modData == null)
            {
                helper.Success = false;
                helper.Message = "没有输入任何需要修改的数据";
                return helper;
            }
            List<ModelObjectBase> datalist=new List<ModelObjectBase> ();
            datalist.Add(modData);
            return this.Save(datalist); 
        }

        /// <summary>
        /// 保存表头和表体数据，表头指ModelObjectBase对象,表体List<ModelObjectBase>对象
        /// </summary>
        /// <param name="db"></param>
        /// <param name="idbConn"></param>
        /// <param name="idbTran"></param>
        /// <param name="cmdList"></param>
        /// <param name="modeldata"></param>
        /// <returns></returns>
        private DBResult SaveHeadAndBodyList(List<DbCommand> cmdList, Database db, IDbConnection idbConn, IDbTransaction
            idbTran, ModelObjectBase modeldata)
        {
            // Saves the object's row, then each BodyList group in order. On failure the bare catch
            // only clears Success, so the message returned by the failing SaveHead or SaveBodyList
            // reaches the caller.
            DBResult helper=new DBResult ();
            helper.Success = false;
            try
            {
               helper=this.SaveHead(cmdList,db,idbConn,idbTran,modeldata);
                if (!helper.Success)
                {
                    throw new ModelDbException(helper.Message);
                }
                
                if (modeldata.BodyList != null)
                {
                    foreach(List<ModelObjectBase> bodyList in modeldata.BodyList)
                    {
                        helper =this.SaveBodyList(cmdList,db,idbConn, idbTran, bodyList);
                        if (!helper.Success)
                        {
                            throw new ModelDbException(helper.Message);
                        }                    
                    }
                }
                helper.Success = true;
                helper.Message = "保存成功";
                return helper;
            }
            catch
            {
                helper.Success = false;
            }
            return helper;
        }

        /// <summary>
        /// 保存ModelObjectBase对象
        /// </summary>
        /// <param name="db"></param>
        /// <param name="idbConn"></param>
        /// <param name="idbTran"></param>
        /// <param name="modeldata"></param>
        /// <returns></returns>
        private DBResult SaveHead(List<DbCommand> cmdList, Database db, IDbConnection idbConn, IDbTransaction
           idbTran, ModelObjectBase modeldata)
        {
            // The operation type picks the statement: insert, update, or delete for any other
            // value, including the default. The command joins the caller's transaction and enters
            // cmdList before it runs, so it is disposed even if execution fails.
            DBResult helper=new DBResult ();
            helper.Success = false;

            try
            {
                DbCommand cmd = null;

                if (modeldata.DbOperationType == DbOperationType.DbotIns)
                    cmd = db.GetSqlStringCommand(modeldata.GenInsertSql());
                else if (modeldata.DbOperationType == DbOperationType.DbotUpd)
                    cmd = db.GetSqlStringCommand(modeldata.GenUpdateSql());
                else
                    cmd = db.GetSqlStringCommand(modeldata.GenDeleteSql());
				cmdList.Add( cmd);
				cmd.Connection = (DbConnection)idbConn;
				cmd.Transaction = (DbTransaction)idbTran;

                // Parameters come from the same attributes and operation type that produced the
                // SQL, so their names match the placeholders.
                SetDbParam(modeldata, db, cmd);
                cmd.ExecuteNonQuery();
               
                helper.Success = true;
                helper.Message = "保存成功";
            }
            catch (Exception e)
            {
                helper.Success = false;
                // An Oracle unique-constraint violation (ORA-00001) gets a short "already exists"
                // message; any other error carries the full exception text.
                if (e is System.Data.OracleClient.OracleException && e.Message.Contains  ("ORA-00001"))
                {
                    helper.Message = "数据保存出现异常：数据已经存在,请刷新后再试";
                    return helper;
                }
                else
                {
                    helper.Message = "数据保存出现异常!" + e.ToString();
                }
                
            }     
        
            return helper;
        }

        /// <summary>
        /// 保存List<ModelObjectBase>
        /// </summary>
        /// <param name="db"></param>
        /// <param name="idbConn"></param>
        /// <param name="idbTran"></param>
        /// <param name="moblist"></param>
        /// <returns></returns>
        private DBResult SaveBodyList(List<DbCommand> cmdList, Database db, IDbConnection idbConn, IDbTransaction
             idbTran, List<ModelObjectBase> moblist)
        {
            // Reuses one command per operation type for the whole list: the SQL is generated from
            // the first object of that type, and later objects of the same type only refill the
            // parameters. This assumes every object in one list generates the same SQL; e.g. three
            // updates and one insert create two commands and run four statements. Objects with any
            // other operation type are not written.
            DBResult helper=new DBResult ();
            helper.Success = false;
            try
            {
				DbCommand cmdU=null;
				DbCommand cmdI=null;
				DbCommand cmdD=null;
                foreach (ModelObjectBase mob in moblist)
                {
                    switch (mob.DbOperationType)
                    {                        
                        case DbOperationType.DbotUpd:
							if (cmdU==null)
							{
                            cmdU = db.GetSqlStringCommand(mob.GenUpdateSql());
							cmdU.Connection = (DbConnection)idbConn;
							cmdU.Transaction = (DbTransaction)idbTran;
							cmdList.Add(cmdU);
							}
							SetDbParam(mob, db, cmdU);
                            cmdU.ExecuteNonQuery();
                            break;
                        case DbOperationType.DbotIns:
							if (cmdI==null)
							{
                            cmdI = db.GetSqlStringCommand(mob.GenInsertSql());
							cmdI.Connection = (DbConnection)idbConn;
							cmdI.Transaction = (DbTransaction)idbTran;
							cmdList.Add(cmdI);
							}
							SetDbParam(mob, db, cmdI);
                            cmdI.ExecuteNonQuery();
                            break;
                        case DbOperationType.DbotDel:
							if (cmdD==null)
							{
                            cmdD = db.GetSqlStringCommand(mob.GenDeleteSql());
							cmdD.Connection = (DbConnection)idbConn;
							cmdD.Transaction = (DbTransaction)idbTran;
							cmdList.Add(cmdD);
							}
							SetDbParam(mob, db, cmdD);
                            cmdD.ExecuteNonQuery();
                            break;
                            
                    }
                    // Each object's own child groups are saved recursively right after it, before
                    // its next sibling.
                    if (mob.BodyList != null)
                    foreach (List<ModelObjectBase> ls in mob.BodyList)
                    {
                        helper =this.SaveBodyList(cmdList,db, idbConn, idbTran, ls);
                        if (!helper.Success)
                            throw new ModelDbException(helper.Message);
                    }

                }
                helper.Success = true;
                helper.Message = "保存成功";
                
            }
            catch (Exception e)
            {
                helper.Success = false;
                // Nested failures arrive as a ModelDbException carrying the inner message, so each
                // level adds its prefix again.
                helper.Message = "保存出现异常!" + e.Message;
            }

            return helper;
        }

		/// <summary>
		/// Runs before any object is written, on the save's connection and transaction; returning
		/// Success false aborts and rolls back the save. The default always succeeds.
		/// </summary>
		protected virtual DBResult BeforeSaveHandler(List<ModelObjectBase> dataList, Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd )
		{
			DBResult helper=new DBResult();
			helper.Success  =true;
			helper.Message  ="";
			return helper;
		}
		/// <summary>
		/// Runs after every object is written but before commit, so a failure here still rolls back
		/// all the writes.
		/// </summary>
		protected virtual DBResult AfterSaveHandler(List<ModelObjectBase> dataList, Database db, IDbConnection idbConn, IDbTransaction idbTran, ref List<DbCommand> listCmd )
		{
			DBResult helper=new DBResult();
			helper.Success  =true;
			helper.Message  ="";
			return helper;
		}

		/// <summary>
		/// Deletes one object in one transaction: the before hook, each extra SQL string in the
		/// order given, the object's delete statement and the after hook. Any failure rolls the
		/// whole call back.
		/// </summary>
		public DBResult Delete(ModelObjectBase modeldata, params string [] sqllist)
		{
			
			DBResult helper=new DBResult();
            if (modeldata == null)
            {
                helper.Success = false;
                helper.Message = "没有输入任何需要修改的数据";
                return helper;
            }

            // Forcing delete makes GenDeleteSql and SetDbParam both use the Delete-flagged
            // properties, whatever operation type the object had.
            modeldata.DbOperationType = DbOperationType.DbotDel;
			Database db = DatabaseFactory.CreateDatabase();
            using (DbConnection idbConn = db.CreateConnection())
            {
			idbConn.Open();
			DbTransaction idbTran = idbConn.BeginTransaction();
			
			try
			{
	
				helper=this.BeforeDeleteHandler( modeldata, db, idbConn, idbTran  );
				if (!helper.Success)
					throw new ModelDbException(helper.Message);
 
				foreach(string sql in sqllist)
				{
					DbCommand cmdDel=db.GetSqlStringCommand(sql);
					// Passing the transaction to ExecuteNonQuery runs each extra statement on the
					// transaction's connection; these statements take no parameters.
					db.ExecuteNonQuery(cmdDel,idbTran  );
				}
				 
				DbCommand cmd=db.GetSqlStringCommand(modeldata.GenDeleteSql());
				SetDbParam(modeldata, db, cmd);
				db.ExecuteNonQuery(cmd,idbTran);

				helper=this.AfterDeleteHandler( modeldata, db, idbConn, idbTran  );
				if (!helper.Success)
					throw new ModelDbException(helper.Message);

				idbTran.Commit();		

				helper.Success = true;
				helper.Message = "删除数据成功";
                Logging.LoggingUtil.Write(helper.Message, Logging.LoggingCategory.General, Logging.LoggingUtil.EmTraceEventType.TraceEventTypeInformation);
				return helper;
			}
			catch(Exception e)
			{
				idbTran.Rollback();
				helper.Success = false;					
				if (!(e is ModelDbException))
					helper.Message = e.ToString();
                Logging.LoggingUtil.Write(e.ToString(), Logging.LoggingCategory.General, Logging.LoggingUtil.EmTraceEventType.TraceEventTypeError);
				return helper ;
			}				            
			finally
			{
				idbConn.Close();
			}
            }
		}
		/// <summary> 
		/// 删前前置处理
		/// </summary> 
		protected virtual DBResult BeforeDeleteHandler(ModelObjectBase modeldata, Database db, IDbConnection idbConn, IDbTransaction idbTran )
		{
			// An override returning Success false stops the delete before any SQL runs.
			DBResult helper=new DBResult();
			helper.Success  =true;
			helper.Message  ="";
			return helper;
		}
		/// <summary> 
		/// 删后操作
		/// </summary> 
		protected virtual DBResult AfterDeleteHandler(ModelObjectBase modeldata, Database db, IDbConnection idbConn, IDbTransaction idbTran )
		{
			// Runs after the delete statement but before commit, so a failure here rolls the
			// delete back.
			DBResult helper=new DBResult();
			helper.Success  =true;
			helper.Message  ="";
			return helper;
		}

		/// <summary>
		/// Clears the command's parameters, then adds one input parameter per property flagged for
		/// the object's operation, named from the matching attribute name or the property name and
		/// typed through TypeConvertUtil. Clearing first is what lets SaveBodyList reuse one
		/// command for several objects. Names are added without the "@" prefix.
		/// </summary>
		protected virtual void SetDbParam(ModelObjectBase data, Database db, DbCommand cmd)
		{
			string paraName=string.Empty;

			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(data);
			cmd.Parameters.Clear();
			foreach(PropertyDescriptor p in pdc)
			{
				foreach(Attribute a in p.Attributes)
				{
					if (a is ModelDBAttribute)
					{
						ModelDBAttribute adb=(ModelDBAttribute)a;
                        if (data.DbOperationType == DbOperationType.DbotIns)
                        {
                            if ((adb.MDBType & ModelDBOprationType.Insert) == ModelDBOprationType.Insert)
                            {
                                paraName = adb.InsParamName == string.Empty ? p.Name : adb.InsParamName;
                                DbType paraType = TypeConvertUtil.ConverTypeToDbType(p.PropertyType);
                                db.AddInParameter(cmd, paraName, paraType, p.GetValue(data));
                            }
                        }
                        else if (data.DbOperationType == DbOperationType.DbotUpd)
                        {
                            if ((adb.MDBType & ModelDBOprationType.Edit) == ModelDBOprationType.Edit)
                            {
                                paraName = adb.UpdParamName == string.Empty ? p.Name : adb.UpdParamName;
                                DbType paraType = TypeConvertUtil.ConverTypeToDbType(p.PropertyType);
                                db.AddInParameter(cmd, paraName, paraType, p.GetValue(data));
                            }
                        }
                        else
                        {
                            // Any operation type other than insert or update, including the
                            // default, binds the Delete-flagged properties, matching SaveHead's
                            // choice of delete SQL.
                            if ((adb.MDBType & ModelDBOprationType.Delete) == ModelDBOprationType.Delete)
                            {
                                paraName = adb.DelParamName == string.Empty ? p.Name : adb.DelParamName;
                                DbType paraType = TypeConvertUtil.ConverTypeToDbType(p.PropertyType);
                                db.AddInParameter(cmd, paraName, paraType, p.GetValue(data));
                            }
                        }
                    }
				}
			}
		}
	}
}
