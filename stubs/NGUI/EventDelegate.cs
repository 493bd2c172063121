// Stand-in for NGUI's EventDelegate: a callback given either as a delegate or as a target
// MonoBehaviour and a method name; Execute calls the method by name with the parameters' objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// An instance built from a delegate runs only that callback. One built from a target looks for the
/// method name from the target's own type up through its base types, keeps the first match, and
/// calls it with each parameter's obj. An exception thrown inside that method comes out as itself,
/// with its stack trace kept. The list Execute runs over a copy of the list.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    /// <summary>One argument of a method called by name.</summary>
    [Serializable]
    public class Parameter
    {
        public UnityEngine.Object obj;
    }

    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private Callback m_callback;
    private MonoBehaviour m_target;
    private MethodInfo m_method;
    private Parameter[] m_parameters;

    public EventDelegate(Callback call)
    {
        m_callback = call;
        m_parameters = new Parameter[0];
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        m_target = target;
        if (target != null && !string.IsNullOrEmpty(methodName))
        {
            for (Type t = target.GetType(); t != null && m_method == null; t = t.BaseType)
            {
                m_method = t.GetMethod(methodName, Flags | BindingFlags.DeclaredOnly);
            }
        }
        int count = m_method != null ? m_method.GetParameters().Length : 0;
        m_parameters = new Parameter[count];
        for (int i = 0; i < count; i++)
        {
            m_parameters[i] = new Parameter();
        }
    }

    public Parameter[] parameters { get { return m_parameters; } }

    public bool Execute()
    {
        if (m_callback != null)
        {
            m_callback();
            return true;
        }
        if (m_target == null || m_method == null)
        {
            return false;
        }
        object[] args = new object[m_parameters.Length];
        for (int i = 0; i < args.Length; i++)
        {
            args[i] = (object)m_parameters[i].obj;
        }
        try
        {
            m_method.Invoke(m_target, args);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        return true;
    }

    /// <summary>Runs every delegate of the list, in order.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
        {
            if (del != null) del.Execute();
        }
    }
}
