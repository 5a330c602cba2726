// 代替 System.Data.OracleClient 的 OracleException: .NET 下没有任何源提供这个类型,
// ModelObjectDB.SaveHead 只用它判断异常类型, 这里只留一个空的异常类.
using System;

namespace System.Data.OracleClient
{
    /// <summary>
    /// Oracle 数据库异常
    /// </summary>
    public class OracleException : Exception
    {
    }
}
