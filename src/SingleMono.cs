/*
 * Gives each subclass one shared instance, found in the scene or created on first access. Awake
 * records the first instance to wake only if none is set yet, so the getter and Awake agree on the
 * first one and later copies never replace it.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour 单例基类（UIManager、ThreadManager、LuaManager、AssetUpdateManager 继承它）。
/// Instance 不依赖 Awake 已经运行（UIManager 的 Awake 隐藏了这里的 Awake）：
/// 先在场景里找这个组件，找不到就新建一个 GameObject 挂上它，并让它跨场景保留。
/// </summary>
public class SingleMono<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_instance;

    public static T Instance
    {
        get
        {
            // Unity's == also treats a destroyed instance as null, so the next access finds or
            // creates another one.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType(typeof(T)) as T;
                if (m_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    // A created object survives scene loads; an instance found in the scene is not
                    // marked this way here.
                    DontDestroyOnLoad(go);
                    m_instance = go.AddComponent<T>();
                }
            }
            return m_instance;
        }
    }

    protected virtual void Awake()
    {
        // A second copy that wakes keeps running but is not used through Instance.
        if (m_instance == null)
        {
            m_instance = this as T;
        }
    }
}
