/*
 * Describes how a member maps to the database: separate field and stored-procedure parameter names
 * for insert, update and delete, a primary-key flag, and the set of operations the member takes
 * part in. No AttributeUsage is declared, so C# lets it be placed on any target, once per target.
 * Every name defaults to an empty string, so a name left unset reads as empty rather than null.
 */
using System;

namespace GarriFen.Core
{
    /// <summary>
    /// 基类数据库存取特性
    /// </summary>
    public class ModelDBAttribute : Attribute
    {
        #region 私有属性
        private string _delFieldName = string.Empty;
        private string _delParamName = string.Empty;
        private string _insFieldName = string.Empty;
        private string _insParamName = string.Empty;
        private bool _isPrimary = false;
        /// <summary>
        /// Defaults to InsertEdit, which by the flag values is Insert 1 + Edit 2 = 3. The Delete
        /// bit (4) stays clear until MDBType is set to a value that carries it, such as EditDelete
        /// = 6 or All = 7.
        /// </summary>
        private ModelDBOprationType _mdbType = ModelDBOprationType.InsertEdit;
        private string _updParamName = string.Empty;
        private string _updFieldName = string.Empty;
        #endregion

        #region 公共属性
        /// <summary>
        /// 删除时对应的数据库字段名称
        /// </summary>
        public String DelFieldName
        {
            get { return _delFieldName; }
            set { _delFieldName = value; }
        }
        /// <summary>
        /// 删除调用存储过程参数名
        /// </summary>
        public String DelParamName
        {
            get { return _delParamName; }
            set { _delParamName = value; }
        }
        /// <summary>
        /// 新增时对应数据库字段名称
        /// </summary>
        public String InsFieldName
        {
            get { return _insFieldName; }
            set { _insFieldName = value; }
        }
        /// <summary>
        /// 新增调用存储过程参数名
        /// </summary>
        public String InsParamName
        {
            get { return _insParamName; }
            set { _insParamName = value; }
        }
        /// <summary>
        /// 是否为主键
        /// </summary>
        public bool IsPrimary
        {
            get { return _isPrimary; }
            set { _isPrimary = value; }
        }
        /// <summary>
        /// 对应这个字段操作数据库的类型
        /// </summary>
        public ModelDBOprationType MDBType
        {
            get { return _mdbType; }
            set { _mdbType = value; }
        }
        /// <summary>
        /// 修改调用存储过程参数名
        /// </summary>
        public String UpdParamName
        {
            get { return _updParamName; }
            set { _updParamName = value; }
        }
        /// <summary>
        /// 修改时对应数据库字段名称
        /// </summary>
        public String UpdFieldName
        {
            get { return _updFieldName; }
            set { _updFieldName = value; }
        }



        #endregion
    }
}
