/*
 * Changes an array held in a ref variable by building a new array and assigning it back, so the
 * old array object itself is left unchanged.
 */
using System;

/// <summary>
/// 数组工具：在 ref 传入的数组上删除/追加元素（数组长度会变，所以换成新数组）。
/// </summary>
public static class Arr
{
    /// <summary>
    /// 从 start 起删除 length 个元素，返回被删除的元素。
    /// 位置按 Util.NormalizationPosition 矫正：start 为负数时从末尾倒数，超出范围的部分不删。
    /// </summary>
    public static T[] Splice<T>(ref T[] source, int start, int length)
    {
        int? count = length;
        Util.NormalizationPosition(source.Length, ref start, ref count);

        T[] removed = new T[count.Value];
        Array.Copy(source, start, removed, 0, count.Value);

        // Example: length 5, start 1, count 2 copies items 1 and 2 into removed, then item 0 and
        // items 3–4 into a result of length 3.
        T[] result = new T[source.Length - count.Value];
        Array.Copy(source, 0, result, 0, start);
        Array.Copy(source, start + count.Value, result, start, source.Length - start - count.Value);
        source = result;
        return removed;
    }

    /// <summary>
    /// 在末尾追加一个元素，返回新的长度
    /// </summary>
    public static int Push<T>(ref T[] source, T element)
    {
        // A null array counts as empty, so pushing onto null gives a one-element array and returns
        // 1.
        int length = source == null ? 0 : source.Length;
        T[] result = new T[length + 1];
        if (length > 0)
        {
            Array.Copy(source, result, length);
        }
        result[length] = element;
        source = result;
        return result.Length;
    }
}
