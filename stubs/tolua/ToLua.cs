// Stand-in for tolua's ToLua / TypeChecker / TypeTraits / StackTraits (namespace LuaInterface):
// moving values between the Lua stack and C#, as the generated *Wrap.cs files call it. Failed
// checks throw LuaException; the wraps' catch turns that into a Lua error (see LuaDLL).
using System;
using System.Collections.Generic;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public static class ToLua
    {
        static string TypeNameAt(IntPtr L, int pos)
        {
            object o;
            LuaState state = LuaState.Get(L);
            if (state != null && state.TryGetObject(L, pos, out o) && o != null) return o.GetType().Name;
            Lua l = Lua.FromIntPtr(L);
            return l.TypeName(l.Type(pos));
        }

        static LuaException ArgError(IntPtr L, int pos, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", pos, expected, TypeNameAt(L, pos)));
        }

        // A Lua string as .NET text (UTF-8), without calling metamethods.
        internal static string ToStr(IntPtr L, int pos)
        {
            byte[] b = Lua.FromIntPtr(L).ToBuffer(pos, false);
            return b == null ? null : Encoding.UTF8.GetString(b);
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int top = LuaDLL.lua_gettop(L);
            if (top != count)
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments ({1} expected)", top, count));
        }

        /// <summary>__tostring for every class: the C# object's ToString().</summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            try
            {
                object o = ToObject(L, 1);
                LuaDLL.lua_pushstring(L, o != null ? o.ToString() : "null");
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        /// <summary>The C# object of a userdata at pos; null for anything else.</summary>
        public static object ToObject(IntPtr L, int stackPos)
        {
            object o;
            LuaState state = LuaState.Get(L);
            return state != null && state.TryGetObject(L, stackPos, out o) ? o : null;
        }

        /// <summary>Any Lua value as C#: nil null, boolean bool, number double, string string,
        /// table LuaTable, function LuaFunction, userdata its object.</summary>
        public static object ToVarObject(IntPtr L, int stackPos)
        {
            Lua l = Lua.FromIntPtr(L);
            switch (l.Type(stackPos))
            {
                case LuaType.Boolean: return l.ToBoolean(stackPos);
                case LuaType.Number: return l.ToNumber(stackPos);
                case LuaType.String: return ToStr(L, stackPos);
                case LuaType.Table: return new LuaTable(LuaState.Get(L), L, stackPos);
                case LuaType.Function: return new LuaFunction(LuaState.Get(L), L, stackPos);
                case LuaType.UserData: return ToObject(L, stackPos);
                case LuaType.LightUserData: return l.ToUserData(stackPos);
                default: return null;
            }
        }

        public static object CheckObject(IntPtr L, int stackPos, Type type)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType lt = l.Type(stackPos);
            if (lt == LuaType.Nil || lt == LuaType.None)
            {
                if (!type.IsValueType) return null;
            }
            else if (lt == LuaType.Number && type.IsEnum)
            {
                return Enum.ToObject(type, (long)l.ToNumber(stackPos));
            }
            else if (lt == LuaType.Table || lt == LuaType.Function)
            {
                // A reference is made only when the asked type can hold it.
                if (type.IsAssignableFrom(lt == LuaType.Table ? typeof(LuaTable) : typeof(LuaFunction))) return ToVarObject(L, stackPos);
            }
            else
            {
                object o = ToVarObject(L, stackPos);
                if (type.IsInstanceOfType(o)) return o;
            }
            throw ArgError(L, stackPos, type.Name);
        }

        public static object CheckObject<T>(IntPtr L, int stackPos)
        {
            return CheckObject(L, stackPos, typeof(T));
        }

        public static string CheckString(IntPtr L, int stackPos)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType lt = l.Type(stackPos);
            if (lt == LuaType.String || lt == LuaType.Number) return ToStr(L, stackPos);
            if (lt == LuaType.Nil) return null;
            throw ArgError(L, stackPos, "string");
        }

        /// <summary>A Lua string's bytes, or a byte[] userdata.</summary>
        public static byte[] CheckByteBuffer(IntPtr L, int stackPos)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType lt = l.Type(stackPos);
            if (lt == LuaType.String) return l.ToBuffer(stackPos, false);
            if (lt == LuaType.Nil) return null;
            byte[] b = ToObject(L, stackPos) as byte[];
            if (b == null) throw ArgError(L, stackPos, "byte[]");
            return b;
        }

        /// <summary>A Lua table of numbers (read from 1 to #t), or a T[] userdata.</summary>
        public static T[] CheckNumberArray<T>(IntPtr L, int stackPos)
        {
            return CheckArray<T>(L, stackPos, (l, index) =>
            {
                if (l.Type(-1) != LuaType.Number) throw new LuaException(string.Format("bad argument #{0} (element {1} of the array is not a number)", stackPos, index));
                return (T)Convert.ChangeType(l.ToNumber(-1), typeof(T));
            });
        }

        /// <summary>A Lua table whose elements are T values (userdata), or a T[] userdata.</summary>
        public static T[] CheckObjectArray<T>(IntPtr L, int stackPos)
        {
            return CheckArray<T>(L, stackPos, (l, index) =>
            {
                try { return (T)CheckObject(L, l.GetTop(), typeof(T)); }
                catch (LuaException) { throw new LuaException(string.Format("bad argument #{0} (element {1} of the array is not a {2})", stackPos, index, typeof(T).Name)); }
            });
        }

        /// <summary>nil as null; a table read from 1 to #t, each value pushed for element(l, index); or a T[] userdata.</summary>
        static T[] CheckArray<T>(IntPtr L, int stackPos, Func<Lua, int, T> element)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType lt = l.Type(stackPos);
            if (lt == LuaType.Nil) return null;
            if (lt == LuaType.Table)
            {
                int n = (int)l.RawLen(stackPos);
                T[] a = new T[n];
                for (int i = 0; i < n; i++)
                {
                    l.RawGetInteger(stackPos, i + 1);
                    try { a[i] = element(l, i + 1); }
                    finally { l.Pop(1); }
                }
                return a;
            }
            T[] arr = ToObject(L, stackPos) as T[];
            if (arr == null) throw ArgError(L, stackPos, typeof(T).Name + "[]");
            return arr;
        }

        public static void Push(IntPtr L, UnityEngine.Object obj)
        {
            // Unity's == : a destroyed object reaches Lua as nil.
            if (obj == null) LuaDLL.lua_pushnil(L);
            else PushObject(L, obj);
        }

        public static void Push(IntPtr L, Enum e)
        {
            PushObject(L, e);
        }

        public static void Push(IntPtr L, Array array)
        {
            PushObject(L, array);
        }

        public static void PushObject(IntPtr L, object o)
        {
            if (o == null) { LuaDLL.lua_pushnil(L); return; }
            LuaState state = LuaState.Get(L);
            state.PushUserData(L, o, state.MetaRefFor(o));
        }

        public static void PushSealed<T>(IntPtr L, T o)
        {
            PushObject(L, o);
        }

        /// <summary>Any C# value onto the stack (arguments of LuaFunction calls).</summary>
        internal static void PushVar(IntPtr L, object o)
        {
            Lua l = Lua.FromIntPtr(L);
            if (o == null) l.PushNil();
            else if (o is bool) l.PushBoolean((bool)o);
            else if (o is string) LuaDLL.lua_pushstring(L, (string)o);
            else if (o is int || o is long || o is short || o is byte || o is sbyte || o is ushort || o is uint) l.PushInteger(Convert.ToInt64(o));
            else if (o is float || o is double || o is ulong || o is decimal) l.PushNumber(Convert.ToDouble(o));
            else if (o is LuaBaseRef) ((LuaBaseRef)o).Push(L);
            else if (o is UnityEngine.Object) Push(L, (UnityEngine.Object)o);
            else PushObject(L, o);
        }

        /// <summary>A value from ToVarObject as the asked type (numbers converted, null as the default).</summary>
        internal static object ChangeType(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v == null && t.IsValueType ? Activator.CreateInstance(t) : v;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(v));
            if (v is IConvertible && (t.IsPrimitive || t == typeof(string))) return Convert.ChangeType(v, t);
            throw new LuaException(string.Format("cannot convert {0} to {1}", v.GetType().Name, t.Name));
        }

        // ---- arrays: a[i] (0-based, as in C#), a.Length, #a, a:ToTable() ----

        internal static int ArrayGet(IntPtr L)
        {
            try
            {
                Array a = (Array)ToObject(L, 1);
                long i = (long)LuaDLL.luaL_checknumber(L, 2);
                if (i < 0 || i >= a.Length) throw new LuaException(string.Format("array index {0} out of bounds (Length {1})", i, a.Length));
                PushVar(L, a.GetValue(i));
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        internal static int ArrayLen(IntPtr L)
        {
            try
            {
                LuaDLL.lua_pushinteger(L, ((Array)ToObject(L, 1)).Length);
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        internal static int ArrayToTable(IntPtr L)
        {
            try
            {
                Array a = (Array)ToObject(L, 1);
                Lua l = Lua.FromIntPtr(L);
                l.CreateTable(a.Length, 0);
                for (int i = 0; i < a.Length; i++)
                {
                    PushVar(L, a.GetValue(i));
                    l.RawSetInteger(-2, i + 1);
                }
                return 1;
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }
    }

    public static class TypeChecker
    {
        public static bool CheckEnumType(Type type, IntPtr L, int pos)
        {
            object o = ToLua.ToObject(L, pos);
            return o != null && o.GetType() == type;
        }

        /// <summary>Whether the value at pos can be read as T (byte[]: a string or byte[] userdata;
        /// numbers: a Lua number; others: a T userdata or nil for reference types).</summary>
        public static bool CheckTypes<T>(IntPtr L, int pos)
        {
            Type t = typeof(T);
            LuaType lt = Lua.FromIntPtr(L).Type(pos);
            if (t == typeof(byte[]) && lt == LuaType.String) return true;
            if (t.IsPrimitive && t != typeof(bool) && t != typeof(char)) return lt == LuaType.Number;
            if (t == typeof(bool)) return lt == LuaType.Boolean;
            if (t == typeof(string)) return lt == LuaType.String || lt == LuaType.Nil;
            if (lt == LuaType.Nil) return !t.IsValueType;
            return ToLua.ToObject(L, pos) is T;
        }
    }

    /// <summary>Per-type check installed by an enum wrap.</summary>
    public static class TypeTraits<T>
    {
        public static Func<IntPtr, int, bool> Check = (L, pos) => TypeChecker.CheckTypes<T>(L, pos);
    }

    /// <summary>Per-type push installed by an enum wrap.</summary>
    public static class StackTraits<T>
    {
        public static Action<IntPtr, T> Push = (L, o) => ToLua.PushVar(L, o);
    }
}
