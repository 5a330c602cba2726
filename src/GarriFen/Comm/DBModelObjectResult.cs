/*
 * Extends DBResult with one read-write slot, so a database result can carry the ModelObjectBase it
 * concerns; the slot starts null.
 */
using GarriFen.Core;

namespace GarriFen.Comm
{
    /// <summary>
    /// 数据库操作结果与对象
    /// </summary>
    public class DBModelObjectResult : DBResult
    {
        private ModelObjectBase _modObject;

        /// <summary>
        /// 数据库操作结果绑定的对象
        /// </summary>
        public ModelObjectBase ModelObject
        {
            get { return _modObject; }
            set { _modObject = value; }
        }
    }
}
