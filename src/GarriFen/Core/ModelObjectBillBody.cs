/*
 * Bill detail rows: blanking the time-mark and business-type names switches off the concurrency
 * check and the save and delete procedure hooks for them.
 */
namespace GarriFen.Core
{
    public abstract class ModelObjectBillBody : ModelObjectBill
    {
        protected ModelObjectBillBody()
        {
        }
        public override string GetTimeMarkFieldName()
        {
            return string.Empty;
        }

        public override string GetYwTypeFieldName()
        {
            return string.Empty;
        }
    }

}
