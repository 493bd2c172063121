using UnityEngine;

/// <summary>
/// Receives messages from the Java plugin. IxmeDorAndroidSupport registers the name
/// "IxmeDorListener", so the scene object carrying this component needs that name for the messages
/// to arrive.
/// </summary>
public class IxmeDorListener : MonoBehaviour
{

    static private IxmeDorListener _instance;

    static public IxmeDorListener Instance
    {
        get
        {
            if (null == _instance)
            {
                _instance = FindObjectOfType(typeof(IxmeDorListener)) as IxmeDorListener;
            }
            if (null == _instance)
            {
                // Named "IxmeDorListener", the receiver name the Java side sends callbacks to.
                _instance = new GameObject(typeof(IxmeDorListener).Name).AddComponent<IxmeDorListener>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Awake replaces the cached instance with the scene object and keeps it across scene loads, so
    /// callbacks still have a receiver after a scene change.
    /// </summary>
    public virtual void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(this);
    }

    public virtual void OnTakePhoto(string str)
    {
        Debug.Log("OnTakePhoto: " + str);
    }

    public virtual void OnGetLocation(string str)
    {
        Debug.LogError("OnGetLocation: " + str);
    }
}
