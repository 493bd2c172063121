/*
 * Turns Lua functions into typed C# delegates. Register scans this class's own static delegate
 * fields and compiles one expression-tree factory per field type into dict. CreateDelegate looks
 * up that factory by the requested type. The delegate the factory builds boxes its arguments and
 * forwards them to Invoke, which calls the Lua function and converts the first result to the
 * delegate's return type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using LuaInterface;

/// <summary>
/// DelegateFactory 的另一半：Register 为字段表里的每种委托类型登记一个构造器，
/// CreateDelegate 用它把 Lua 函数包成该类型的 C# 委托（调用时参数依次传给 Lua 函数，返回 Lua 的第一个返回值）。
/// </summary>
public partial class DelegateFactory
{
    public delegate Delegate DelegateCreate(LuaFunction func);

    public static Dictionary<Type, DelegateCreate> dict = new Dictionary<Type, DelegateCreate>();

    /// <summary>
    /// Only static non-public fields count, so a delegate type is registered only if the other half
    /// of this class declares a field of that type.
    /// </summary>
    static void Register()
    {
        // 再次调用只会用同样的构造器覆盖，不会重复登记
        foreach (FieldInfo field in typeof(DelegateFactory).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
        {
            if (typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                dict[field.FieldType] = Build(field.FieldType);
            }
        }
    }

    public static Delegate CreateDelegate(Type t, LuaFunction func)
    {
        DelegateCreate create;
        if (!dict.TryGetValue(t, out create))
        {
            // Requesting a delegate type with no matching field fails here rather than producing
            // an untyped delegate.
            throw new LuaException(string.Format("Delegate {0} not register", t.FullName));
        }
        return create(func);
    }

    // func => (a, b, ...) => (R)Invoke(func, new object[] { a, b, ... }, typeof(R))
    static DelegateCreate Build(Type t)
    {
        MethodInfo invoke = t.GetMethod("Invoke");
        ParameterExpression func = Expression.Parameter(typeof(LuaFunction), "func");
        ParameterExpression[] args = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
        // Example: for int D(float x) this builds (float x) => (int)Invoke(func, new object[] {
        // (object)x }, typeof(int)).
        Expression call = Expression.Call(typeof(DelegateFactory).GetMethod("Invoke", BindingFlags.Static | BindingFlags.NonPublic), func,
            Expression.NewArrayInit(typeof(object), args.Select(a => Expression.Convert(a, typeof(object)))), Expression.Constant(invoke.ReturnType));
        Expression body = invoke.ReturnType == typeof(void) ? call : Expression.Convert(call, invoke.ReturnType);
        LambdaExpression inner = Expression.Lambda(t, body, args);
        // Each call of the compiled factory builds a new delegate that captures that particular
        // func.
        return Expression.Lambda<DelegateCreate>(Expression.Convert(inner, typeof(Delegate)), func).Compile();
    }

    static object Invoke(LuaFunction func, object[] args, Type returnType)
    {
        object[] results = func.LazyCall(args);
        if (returnType == typeof(void)) return null;
        object ret = results.Length > 0 ? results[0] : null;
        // A missing or nil result becomes the type's default value, such as 0 or false, because
        // unboxing null in the compiled cast would throw.
        if (ret == null) return returnType.IsValueType ? Activator.CreateInstance(returnType) : null;
        // Example: a Lua number 2.0 goes through Convert.ToInt64 to 2 and then to the enum member
        // with value 2.
        if (returnType.IsEnum) return Enum.ToObject(returnType, Convert.ToInt64(ret));
        // Numbers reach this method as some other numeric type; for example, 3.0 becomes int 3
        // here so that the cast to int in the built lambda succeeds.
        if (ret is IConvertible && (returnType.IsPrimitive || returnType == typeof(string))) return Convert.ChangeType(ret, returnType);
        return ret;
    }
}
