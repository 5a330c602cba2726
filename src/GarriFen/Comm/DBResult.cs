/*
 * Carries the outcome of a database operation: a success flag defaulting to false, a message
 * defaulting to empty, and an untyped payload, with a subclass adding a second untyped payload.
 */
namespace GarriFen.Comm
{
	/// <summary> 
	/// 数据库操作返回结果
	/// </summary> 
	public class DBResult
	{
		/// <summary>
		/// Starts false, so a result reports failure until code explicitly marks it successful.
		/// </summary>
		bool success = false;
        string message = string.Empty;
        private object data;
        public bool Success
        {
            get { return success; }
            set { success = value; }
        }
        /// <summary> 
        /// 返回消息
        /// </summary> 
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        public object Data
		{
			get { return data; }
			set { data = value; }
		}
	}

    public class DBObjectResult : DBResult
    {
        private object data1;
        public object Data1
        {
            get { return data1; }
            set { data1 = value; }
        }
    }


}
