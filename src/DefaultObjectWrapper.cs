/*
 * Wraps one loaded asset so callers can clone it or fetch it back through the IObject shape.
 */
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// 默认的资源包装：只包一个资源。Instantiate 克隆它（GameObject 才有结果），
/// Get 不论 key 都取回这一个资源。
/// </summary>
public class DefaultObjectWrapper : IObject
{
    private Object m_original;

    public DefaultObjectWrapper(Object original)
    {
        m_original = original;
    }

    public Object Original
    {
        get { return m_original; }
    }

    public GameObject Instantiate()
    {
        // Unity's overloaded == also treats a destroyed original as null, so Instantiate is not
        // called then.
        if (m_original == null) return null;
        return Object.Instantiate(m_original) as GameObject;
    }

    public Object Get(object key)
    {
        return m_original;
    }
}
