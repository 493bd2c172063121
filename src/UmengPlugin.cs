/*
 * Routes string messages from Messenger to Umeng.Analytics calls. In Awake one persistent
 * component registers sixteen listeners. Most payloads are JSON parsed into UMengKey with
 * JsonUtility, and any attributes array is copied into a key/value dictionary before the call.
 * Plain events, event begin/end and page names arrive as bare strings instead. The listeners are
 * removed only through Dispose.
 */
using System.Collections.Generic;
using UnityEngine;

public class UmengPlugin : MonoBehaviour
{
    private static UmengPlugin _instance;
    /// <summary>
    /// Falls back to SingleMono only while no Awake has assigned _instance.
    /// </summary>
    public static UmengPlugin Instance { get { if (null == _instance) { _instance = SingleMono<UmengPlugin>.Instance; } return _instance; } }

    /// <summary>
    /// Payload shape for the JSON handlers; JsonUtility matches JSON keys to these field names.
    /// </summary>
    [System.Serializable]
    public class UMengKey
    {
        public string eventId;
        public string label;
        public Attributes[] attributes;
        public string primaryKey;
        public int milliseconds;
        public string callbackUrl;
    }

    /// <summary>
    /// One key/value pair; an array of these becomes the dictionary sent to Umeng.
    /// </summary>
    [System.Serializable]
    public class Attributes
    {
        public string key;
        public string value;
    }

    public virtual void Awake()
    {
        AddListener();
        // From here on, Instance returns this component.
        _instance = this;

        // Stays across scene loads so the registered listeners keep their target.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// The only path that unregisters the listeners added in Awake.
    /// </summary>
    public void Dispose()
    {
        RemoveListener();
    }

    //监听
    private void AddListener()
    {
        Messenger.AddListener<string>("Umeng_Event", Umeng_Event);
        Messenger.AddListener<string>("Event_Label", Event_Label);
        Messenger.AddListener<string>("Event_Attributes", Event_Attributes);
        Messenger.AddListener<string>("Umeng_EventBegin", Umeng_EventBegin);
        Messenger.AddListener<string>("Umeng_EventEnd", Umeng_EventEnd);
        Messenger.AddListener<string>("EventBegin_Label", EventBegin_Label);
        Messenger.AddListener<string>("EventEnd_Label", EventEnd_Label);
        Messenger.AddListener<string>("EventBeginWithPrimarykeyAndAttributes", EventBeginWithPrimarykeyAndAttributes);
        Messenger.AddListener<string>("EventEndWithPrimarykey", EventEndWithPrimarykey);
        Messenger.AddListener<string>("EventDuration_Milliseconds", EventDuration_Milliseconds);
        Messenger.AddListener<string>("EventDuration_Label_Milliseconds", EventDuration_Label_Milliseconds);
        Messenger.AddListener<string>("EventDuration_Attributes_Milliseconds", EventDuration_Attributes_Milliseconds);
        Messenger.AddListener<string>("Event_Attributes_Value", Event_Attributes_Value);
        Messenger.AddListener<string>("EventDuration_Attributes_Value", EventDuration_Attributes_Value);
        Messenger.AddListener<string>("Umeng_PageBegin", Umeng_PageBegin);
        Messenger.AddListener<string>("Umeng_PageEnd", Umeng_PageEnd);
    }

    //移除监听
    private void RemoveListener()
    {
        // Each removal names the same message and method as its matching AddListener line.
        Messenger.RemoveListener<string>("Umeng_Event", Umeng_Event);
        Messenger.RemoveListener<string>("Event_Label", Event_Label);
        Messenger.RemoveListener<string>("Event_Attributes", Event_Attributes);
        Messenger.RemoveListener<string>("Umeng_EventBegin", Umeng_EventBegin);
        Messenger.RemoveListener<string>("Umeng_EventEnd", Umeng_EventEnd);
        Messenger.RemoveListener<string>("EventBegin_Label", EventBegin_Label);
        Messenger.RemoveListener<string>("EventEnd_Label", EventEnd_Label);
        Messenger.RemoveListener<string>("EventBeginWithPrimarykeyAndAttributes", EventBeginWithPrimarykeyAndAttributes);
        Messenger.RemoveListener<string>("EventEndWithPrimarykey", EventEndWithPrimarykey);
        Messenger.RemoveListener<string>("EventDuration_Milliseconds", EventDuration_Milliseconds);
        Messenger.RemoveListener<string>("EventDuration_Label_Milliseconds", EventDuration_Label_Milliseconds);
        Messenger.RemoveListener<string>("EventDuration_Attributes_Milliseconds", EventDuration_Attributes_Milliseconds);
        Messenger.RemoveListener<string>("Event_Attributes_Value", Event_Attributes_Value);
        Messenger.RemoveListener<string>("EventDuration_Attributes_Value", EventDuration_Attributes_Value);
        Messenger.RemoveListener<string>("Umeng_PageBegin", Umeng_PageBegin);
        Messenger.RemoveListener<string>("Umeng_PageEnd", Umeng_PageEnd);
    }

    //页面统计-离开页面时记录
    //点分式页面名称用来设置多级页面结构
    //1.1:首页二级页面1
    //1.2:首页二级页面2
    private void Umeng_PageEnd(string pageName)
    {
        Umeng.Analytics.PageEnd(pageName);
    }

    //页面统计-进入页面时记录
    //点分式页面名称用来设置多级页面结构
    //1.1:首页二级页面1
    //1.2:首页二级页面2
    private void Umeng_PageBegin(string pageName)
    {
        Umeng.Analytics.PageBegin(pageName);
    }

    /// <summary>
    /// Example: {"eventId":"e","attributes":[{"key":"k","value":"v"}],"milliseconds":200} gives
    /// EventDuration("e", {k: v}, 200).
    /// </summary>
    private void EventDuration_Attributes_Value(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        var attributes = new Dictionary<string, string>();
        for (int i = 0; i < value.attributes.Length; ++i)
        {
            // Dictionary.Add throws on a repeated key, so attribute keys must be unique; a null
            // attributes array fails at Length.
            attributes.Add(value.attributes[i].key, value.attributes[i].value);
        }
        Umeng.Analytics.EventDuration(value.eventId, attributes, value.milliseconds);
    }

    private void Event_Attributes_Value(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        var attributes = new Dictionary<string, string>();
        for (int i = 0; i < value.attributes.Length; ++i)
        {
            attributes.Add(value.attributes[i].key, value.attributes[i].value);
        }
        // Passes milliseconds as a third argument, unlike Event_Attributes, which sends only the
        // dictionary.
        Umeng.Analytics.Event(value.eventId, attributes, value.milliseconds);
    }

    private void EventDuration_Attributes_Milliseconds(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        var attributes = new Dictionary<string, string>();
        for (int i = 0; i < value.attributes.Length; ++i)
        {
            attributes.Add(value.attributes[i].key, value.attributes[i].value);
        }
        // Builds the same call as EventDuration_Attributes_Value.
        Umeng.Analytics.EventDuration(value.eventId, attributes, value.milliseconds);
    }

    private void EventDuration_Label_Milliseconds(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        // Reports a duration with a label instead of attributes.
        Umeng.Analytics.EventDuration(value.eventId, value.label, value.milliseconds);
    }

    private void EventDuration_Milliseconds(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        Umeng.Analytics.EventDuration(value.eventId, value.milliseconds);
    }

    private void EventEndWithPrimarykey(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        // Pairs with EventBeginWithPrimarykeyAndAttributes, which reads the same eventId and
        // primaryKey fields.
        Umeng.Analytics.EventEndWithPrimarykey(value.eventId, value.primaryKey);
    }

    private void EventBeginWithPrimarykeyAndAttributes(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        var attributes = new Dictionary<string, string>();
        for (int i = 0; i < value.attributes.Length; ++i)
        {
            attributes.Add(value.attributes[i].key, value.attributes[i].value);
        }
        // The matching end message is EventEndWithPrimarykey, with the same eventId and
        // primaryKey.
        Umeng.Analytics.EventBeginWithPrimarykeyAndAttributes(value.eventId, value.primaryKey, attributes);
    }

    private void EventEnd_Label(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        // Pairs with EventBegin_Label; both read eventId and label from the payload.
        Umeng.Analytics.EventEnd(value.eventId, value.label);
    }

    private void EventBegin_Label(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        Umeng.Analytics.EventBegin(value.eventId, value.label);
    }

    private void Umeng_EventEnd(string eventId)
    {
        // Takes the bare event id rather than JSON, unlike the label variants.
        Umeng.Analytics.EventEnd(eventId);
    }

    private void Umeng_EventBegin(string eventId)
    {
        Umeng.Analytics.EventBegin(eventId);
    }

    private void Event_Attributes(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        var attributes = new Dictionary<string, string>();
        for (int i = 0; i < value.attributes.Length; ++i)
        {
            attributes.Add(value.attributes[i].key, value.attributes[i].value);
        }
        // No milliseconds value is sent here.
        Umeng.Analytics.Event(value.eventId, attributes);
    }

    private void Event_Label(string jsonStr)
    {
        UMengKey value = JsonUtility.FromJson<UMengKey>(jsonStr);
        Umeng.Analytics.Event(value.eventId, value.label);
    }

    private void Umeng_Event(string eventId)
    {
        // Logs the id with a marker prefix before sending it.
        print("####################################"+eventId);
        Umeng.Analytics.Event(eventId);
    }
}
