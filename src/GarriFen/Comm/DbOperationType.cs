using System;

namespace GarriFen.Comm
{
    /// <summary>
    /// 数据库操作类型
    /// </summary>
    public enum DbOperationType
    {
        /// <summary>
        /// 修改
        /// </summary>
        DbotUpd
        /// <summary>
        /// 新增
        /// </summary>
        ,DbotIns
        /// <summary>
        /// 删除
        /// </summary>
        ,DbotDel
    }
}

namespace GarriFen.Core
{
    /// <summary>
    /// 对应实体对象操作数据库的类型
    /// </summary>
    [Flags]
    public enum ModelDBOprationType
    {
        /// <summary>
        /// 新增和修改
        /// </summary>
        InsertEdit = ModelDBOprationType.Insert + ModelDBOprationType.Edit
        /// <summary>
        /// 删除和新增
        /// </summary>
        ,InsertDelete = ModelDBOprationType.Insert + ModelDBOprationType.Delete
        /// <summary>
        /// 修改和删除
        /// </summary>
        ,EditDelete = ModelDBOprationType.Edit + ModelDBOprationType.Delete
        /// <summary>
        /// 增删改
        /// </summary>
        ,All = ModelDBOprationType.Insert + ModelDBOprationType.Edit + ModelDBOprationType.Delete
        /// <summary>
        /// 新增
        /// </summary>
        ,Insert = 1
        /// <summary>
        /// 修改
        /// </summary>
        ,Edit = 2
        /// <summary>
        /// 删除
        /// </summary>
        ,Delete = 4
    }
}
