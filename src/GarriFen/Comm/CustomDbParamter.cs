/*
 * Supplies a DbParameter that is only a property bag: each overridden member reads or writes its
 * own private field, with no validation, type conversion or link between members, so a value set
 * is returned exactly as given. Until set, fields hold their type defaults: null names and value,
 * zero size and false flags.
 */
using System.Data;
using System.Data.Common;

namespace GarriFen.Comm
{
    /// <summary>
    /// 自定义参数
    /// </summary>
    public class CustomDbParamter : DbParameter
    {
        #region 私有变量
        private DbType _dbType;

        private ParameterDirection _direction;

        private bool _isnullable;

        /// <summary>
        /// Null until set; the name is stored as given, with no provider prefix added or stripped.
        /// </summary>
        private string _parameterName;

        /// <summary>
        /// Zero until set; nothing here derives it from Value or DbType.
        /// </summary>
        private int _size;

        private string _sourceColumn;

        private bool _sourceColumnNullMapping;

        private DataRowVersion _sourceVersion;

        private object _value;
        #endregion

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override DbType DbType
        {
            get { return _dbType; }
            // Setting DbType does not touch Size or Value, so callers set each member separately.
            set { _dbType = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override ParameterDirection Direction
        {
            get { return _direction; }
            set { _direction = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override bool IsNullable
        {
            get { return _isnullable; }
            set { _isnullable = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override string ParameterName
        {
            get { return _parameterName; }
            set { _parameterName = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override void ResetDbType()
        {
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override int Size
        {
            get { return _size; }
            set { _size = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override string SourceColumn
        {
            get { return _sourceColumn; }
            set { _sourceColumn = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override bool SourceColumnNullMapping
        {
            get { return _sourceColumnNullMapping; }
            set { _sourceColumnNullMapping = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override DataRowVersion SourceVersion
        {
            get { return _sourceVersion; }
            set { _sourceVersion = value; }
        }

        /// <summary>
        /// 自定义参数
        /// </summary>
        public override object Value
        {
            get { return _value; }
            // Stored as is: a null is not turned into DBNull.Value, and the value is not converted
            // to match DbType.
            set { _value = value; }
        }
    }
}
