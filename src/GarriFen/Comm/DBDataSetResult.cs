/*
 * Extends the database operation result with a settable DataSet, which stays null until assigned.
 */
using System.Data;

namespace GarriFen.Comm
{
	public class DBDataSetResult : DBResult
	{
		private DataSet ds = null;

		public DataSet DataSet
		{
			get { return ds; }
			set { ds = value; }
		}
	}
}
