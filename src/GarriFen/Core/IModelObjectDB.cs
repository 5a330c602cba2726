using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using GarriFen.Comm;

namespace GarriFen.Core
{
    /// <summary>
    /// 基类数据库操作接口
    /// </summary>
    interface IModelObjectDB
    {
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="dataList">要保存的对象</param>
        /// <returns></returns>
        DBResult Save(List<ModelObjectBase> dataList);
        /// <summary>
        /// 保存MODEL
        /// </summary>
        /// <param name="modData"></param>
        /// <returns></returns>
        DBResult Save(ModelObjectBase modData);

    }
}
