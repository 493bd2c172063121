using Object = UnityEngine.Object;

/// <summary>
/// 资源加载结果的包装：Original 是加载到的原始资源（可能为 null）。
/// </summary>
public interface IObject
{
    Object Original { get; }
}
