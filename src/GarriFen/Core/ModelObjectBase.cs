/*
 * Base for data objects that build their own parameterised insert, update and delete SQL from the
 * properties marked with ModelDBAttribute. Each generator walks the properties through
 * TypeDescriptor and checks the attribute's MDBType flag for its operation. It then uses the
 * attribute's field and parameter names, or the property name when those are empty. TableName is
 * concatenated in as given, so it needs to be set before any SQL is generated. DbOperationType
 * tells the saver which generator to call, and BodyList holds groups of child objects saved after
 * this one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Reflection;
using GarriFen;
using System.Data.SqlClient;
using System.Linq;
using System.Runtime.Serialization;
using GarriFen.Comm;

namespace GarriFen.Core
{
    /// <summary>
    /// 只有实体类型数据(不包括单据数据),成员不包括自定义类型对象!
    /// </summary>
    [DataContract]
    public class ModelObjectBase : IModelObject
    {

        #region 防止循环引用保存数据，将DobList变成为:List<List<ModelObjectBase>>类型
        /// <summary>
        /// Each inner list is saved as one batch by ModelObjectDB.SaveBodyList, which also recurses
        /// into every child's own BodyList.
        /// </summary>
        protected List<List<ModelObjectBase>> _bodyList = new List<List<ModelObjectBase>>();
        /// <summary>
        /// 子数据对象集合,包含需要保存的单据子对象列表
        /// </summary>
        public List<List<ModelObjectBase>> BodyList
        {
            get { return _bodyList; }
            set { _bodyList = value; }
        }
        #endregion

        #region 成员DbOperationType 
        /// <summary>
        /// Starts at the enum's zero value; SaveHead and SetDbParam treat any value other than
        /// insert or update as a delete.
        /// </summary>
        protected GarriFen.Comm.DbOperationType _dbOperationType = default(GarriFen.Comm.DbOperationType);
        /// <summary> 
        /// 操作类型
        /// </summary> 

        public GarriFen.Comm.DbOperationType DbOperationType
        {
            get
            {
                return _dbOperationType;
            }
            set
            {
                _dbOperationType = value;
            }
        }
        #endregion

		private string tableName;

		#region 根据对象的属性及ModelDB属性生成相对应的sql
		public virtual string GenDeleteSql()
		{
			StringBuilder sbField=new StringBuilder();
			StringBuilder sbWhere=new StringBuilder();
			StringBuilder sbSql=new StringBuilder();
			string fldName=string.Empty;
			string paraName=string.Empty;

			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
			foreach (PropertyDescriptor p in pdc)
			{
				foreach (Attribute a in p.Attributes)
				{
					if (a is ModelDBAttribute)
					{
						ModelDBAttribute adb=(ModelDBAttribute)a;
						// Bitwise test, so one attribute can carry several operation flags at
						// once.
						if ((adb.MDBType & ModelDBOprationType.Delete ) == ModelDBOprationType.Delete )
						{
							fldName = adb.DelFieldName == string.Empty ? p.Name: adb.DelFieldName ;
							paraName  = adb.DelParamName  == string.Empty ? p.Name: adb.DelParamName;
							
							if (sbWhere.Length!=0)
								sbWhere.Append(" and ");

				 
							sbWhere.Append(fldName+"=@"+paraName);
							
						}						
					}
				}
			}

			// Refuses to build a delete without a condition, since an unconditioned delete would
			// remove every row of the table.
			if (sbWhere.ToString()==string.Empty)//没有写一个修改条件字段
				throw new NotSupportedException("请增加Model的属性已组成条件");

			sbSql.Append("delete from " + this.TableName);
            
			sbSql.Append(" where ");
			sbSql.Append(sbWhere.ToString());
			
			return sbSql.ToString();
			
		}

		public virtual string GenInsertSql()
		{
			StringBuilder sbField=new StringBuilder();
			StringBuilder sbValue=new StringBuilder();
			StringBuilder sbSql=new StringBuilder();
			string fldName=string.Empty;
			string paraName=string.Empty;

			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
			foreach (PropertyDescriptor p in pdc)
			{
				foreach (Attribute a in p.Attributes)
				{
					if (a is ModelDBAttribute)
					{
                        ModelDBAttribute adb = (ModelDBAttribute)a;
                        if ((adb.MDBType & ModelDBOprationType.Insert) == ModelDBOprationType.Insert)
                        {
                            // Commas go before every item after the first, keeping the column and
                            // value lists in step.
                            if (sbField.Length != 0)
                            {
                                sbField.Append(",");
                                sbValue.Append(",");
                            }

                            fldName = adb.InsFieldName == string.Empty ? p.Name : adb.InsFieldName;
                            paraName = adb.InsParamName == string.Empty ? p.Name : adb.InsParamName;

                            sbField.Append(fldName);
                            sbValue.Append("@" + paraName);
                        }
					}	
				}
			}
			sbSql.Append("Insert Into "+ this.TableName);
			sbSql.Append(" (");
			sbSql.Append(sbField.ToString());
			sbSql.Append(" ) ");
			sbSql.Append(" Values");
			sbSql.Append(" (");
			sbSql.Append(sbValue.ToString());
			sbSql.Append(" ) ");
			return sbSql.ToString();
		}

		public virtual string GenUpdateSql()
		{
			StringBuilder sbFld=new StringBuilder();
			StringBuilder sbWhere=new StringBuilder();
			StringBuilder sbSql=new StringBuilder();
			string fldName=string.Empty;
			string paraName=string.Empty;

			PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(this);
			foreach (PropertyDescriptor p in pdc)
			{
				foreach (Attribute a in p.Attributes)
				{
					if (a is ModelDBAttribute)
					{
						ModelDBAttribute adb=(ModelDBAttribute)a;
						if ((adb.MDBType & ModelDBOprationType.Edit) == ModelDBOprationType.Edit)
						{
							fldName = adb.UpdFieldName == string.Empty ? p.Name: adb.UpdFieldName ;
							paraName  = adb.UpdParamName  == string.Empty ? p.Name: adb.UpdParamName;

							// Key columns never enter the set list, so an update cannot change the
							// key it matches on.
							if (!adb.IsPrimary )
                            {
                                if (sbFld.Length != 0)
                                {
                                    sbFld.Append(",");
                                }
                                sbFld.Append(fldName + "=@" + paraName);
                            }
                            if (adb.IsPrimary)
							{
								if (sbWhere.Length!=0)
									sbWhere.Append(" and ");

								 
								sbWhere.Append(fldName+"=@"+paraName);
							}							
						}						
					}
				}
			}
			
			sbSql.Append("update " + this.TableName );
			sbSql.Append(" set ");
			sbSql.Append(sbFld.ToString());
			sbSql.Append(" where ");
			sbSql.Append(sbWhere.ToString());
			
			return sbSql.ToString();
		}
		#endregion

        /// <summary>
        /// Used verbatim as the target table in every generated statement and in the bill time-mark
        /// query.
        /// </summary>
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

    }
}
