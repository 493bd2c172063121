using System;
using System.Collections.Generic;

public static class CommonExtendtion
{
    public static void Foreach<T, V>(this Dictionary<T, V> dic, Action<T, V> action)
    {
        if (action == null) return;
        if (null == dic || dic.Count <= 0) return;

        // Keys and values are copied first, so the action may change the dictionary without
        // breaking the loop. Keys and Values enumerate in the same order, so index i pairs them.
        var keys = new List<T>(dic.Keys);
        var values = new List<V>(dic.Values);
        for (int i = 0; i < keys.Count; i++)
        {
            action(keys[i], values[i]);
        }
    }
	
	/// <summary>
	/// 从字典取值
	/// </summary>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	/// <typeparam name="V">The 2nd type parameter.</typeparam>
	/// <param name="dic">Dic.</param>
	/// <param name="key">Key.</param>
	public static V GetValue<T,V>(this Dictionary<T,V> dic , T key )
	{
		if(dic == null || dic.Count <= 0 || key == null)
		{
			return default(V);
		}
		// An absent key throws KeyNotFoundException. Only a null or empty dictionary, or a null
		// key, yields default.
		return dic[key];
	}

    /// <summary>
    /// Gets the values.
    /// </summary>
    /// <returns>The values.</returns>
    /// <param name="dic">Dic.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    /// <typeparam name="V">The 2nd type parameter.</typeparam>
    public static List<V> GetValues<T,V>(this Dictionary<T, V> dic)
    {
        // A null or empty dictionary gives null, not an empty list.
        if (null == dic || dic.Count <= 0) return null;

        return new List<V>(dic.Values);
    }


    /// <summary>
    /// 添加或者改变 K,V
    /// </summary>
    /// <param name="dic">Dic.</param>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    /// <typeparam name="V">The 2nd type parameter.</typeparam>
	public static void SetValue<T,V>(this Dictionary<T,V> dic, T key , V value)
	{
		if(!dic.ContainsKey(key))
		{
			dic.Add(key,value);
		}
		else
		{
			dic[key] = value;
		}
	}
}
