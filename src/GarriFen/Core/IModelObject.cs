namespace GarriFen.Core
{
    /// <summary>
    /// 实体对象接口
    /// </summary>
    public interface IModelObject
    {
    }
}
