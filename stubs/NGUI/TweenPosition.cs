// Stand-in for NGUI's TweenPosition: moves its object's local position from `from` to `to` over
// `duration` seconds, advanced by the player loop's Update, then runs its finished callbacks once.
using System.Collections.Generic;
using UnityEngine;

public class TweenPosition : MonoBehaviour
{
    public Vector3 from;
    public Vector3 to;
    public float duration = 1f;

    private float m_elapsed;
    private readonly List<EventDelegate> m_onFinished = new List<EventDelegate>();

    /// <summary>Starts (or restarts) a tween on go from where it is now to pos.</summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = go.GetComponent<TweenPosition>();
        if (tween == null) tween = go.AddComponent<TweenPosition>();
        tween.from = go.transform.localPosition;
        tween.to = pos;
        tween.duration = duration;
        tween.m_elapsed = 0f;
        tween.enabled = true;
        if (duration <= 0f)
        {
            tween.Finish();
        }
        return tween;
    }

    /// <summary>Replaces the finished callbacks with this one.</summary>
    public void SetOnFinished(EventDelegate.Callback del)
    {
        m_onFinished.Clear();
        m_onFinished.Add(new EventDelegate(del));
    }

    void Update()
    {
        m_elapsed += Time.deltaTime;
        float factor = duration > 0f ? Mathf.Clamp01(m_elapsed / duration) : 1f;
        if (factor >= 1f)
        {
            Finish();
            return;
        }
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }

    private void Finish()
    {
        transform.localPosition = to;
        enabled = false;
        EventDelegate.Execute(m_onFinished);
    }
}
