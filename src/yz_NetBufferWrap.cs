/*
 * Exposes synevan.NetBuffer to Lua. Register declares the class to the LuaState and points each
 * Lua name at one of the static callbacks below. Every callback follows the same steps: check or
 * count the stack values, convert Lua numbers to the C# parameter type, call the NetBuffer member,
 * then push its result. Overloads are chosen by argument count, and for New also by argument type,
 * with omitted trailing arguments filled by fixed defaults such as -1 or 0. Instance calls expect
 * the NetBuffer in stack slot 1, while ReverseOrder, GetUTF8Length and New take their data from
 * slot 1 onward with no receiver.
 */
using System;
using LuaInterface;

/// <summary>
/// ToLua binding for synevan.NetBuffer. Every entry point receives the Lua state, reads its
/// arguments from the Lua stack and returns the number of values it pushed back. Managed exceptions
/// are caught and turned into Lua errors, so no C# exception crosses the native boundary.
/// </summary>
public class yz_NetBufferWrap
{
	/// <summary>
	/// The attribute marks the static method as a native-callable callback, which AOT builds such
	/// as IL2CPP need before the method can be handed to the Lua runtime as a LuaCSFunction; every
	/// entry point below carries it for the same reason.
	/// </summary>
	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int _Createyz_NetBuffer(IntPtr L)
	{
		int result;
		try
		{
			// New is called through the class table with no receiver, so this count is exactly the
			// number of constructor arguments, and zero selects the empty form.
			int num = LuaDLL.lua_gettop(L);
			if (num == 0)
			{
				// With no arguments, the null is cast to byte[] so the call binds to the byte[]
				// constructor rather than the int one.
				synevan.NetBuffer obj = new synevan.NetBuffer((byte[])null);
				ToLua.PushObject(L, obj);
				result = 1;
			}
			else
			{
				// The byte[] test runs before the int test, so a single argument that passes both
				// is used as a buffer, not as a capacity.
				if (num == 1 && TypeChecker.CheckTypes<byte[]>(L, 1))
				{
					byte[] buffer = ToLua.CheckByteBuffer(L, 1);
					synevan.NetBuffer obj2 = new synevan.NetBuffer(buffer);
					ToLua.PushObject(L, obj2);
					result = 1;
				}
				else
				{
					if (num == 1 && TypeChecker.CheckTypes<int>(L, 1))
					{
						// lua_tonumber yields a double, and the int cast drops any fraction toward
						// zero, so New(16.8) gets capacity 16 and New(-2.5) gets -2.
						int capacity = (int)LuaDLL.lua_tonumber(L, 1);
						synevan.NetBuffer obj3 = new synevan.NetBuffer(capacity);
						ToLua.PushObject(L, obj3);
						result = 1;
					}
					else
					{
						// Any other shape, such as two arguments or one argument of another type,
						// raises a Lua error with this text instead of pushing an object.
						result = LuaDLL.luaL_throw(L, "invalid arguments to ctor method: synevan.NetBuffer.New");
					}
				}
			}
		}
		catch (Exception e)
		{
			// Exceptions thrown by the argument checks or by the NetBuffer constructor are
			// converted into a Lua error here, so no object is pushed on failure.
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReverseOrder(IntPtr L)
	{
		int result;
		try
		{
			// ReverseOrder is static, so slot 1 is the byte data itself rather than a NetBuffer,
			// and exactly one argument is accepted.
			ToLua.CheckArgsCount(L, 1);
			byte[] source = ToLua.CheckByteBuffer(L, 1);
			byte[] array = synevan.NetBuffer.ReverseOrder(source);
			// The array returned by NetBuffer.ReverseOrder is pushed back as the single Lua
			// result.
			ToLua.Push(L, array);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int Attach(IntPtr L)
	{
		int result;
		try
		{
			// Exactly three stack values are required: the NetBuffer from a colon call, the byte
			// data and the position.
			ToLua.CheckArgsCount(L, 3);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			byte[] buffer = ToLua.CheckByteBuffer(L, 2);
			// luaL_checknumber raises a Lua error for a non-number, and a number such as 4.7 is
			// truncated to 4 before it reaches Attach.
			int position = (int)LuaDLL.luaL_checknumber(L, 3);
			netBuffer.Attach(buffer, position);
			// Zero results are returned, because Attach only changes the receiver's state.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int Clear(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			// Clear takes nothing beyond the receiver, so a Lua call that passes extra arguments
			// fails the count check above rather than having them ignored.
			netBuffer.Clear();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int AdjustCapacity(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			int needLength = (int)LuaDLL.luaL_checknumber(L, 2);
			netBuffer.AdjustCapacity(needLength);
			// Nothing is pushed back, so Lua has to read the Capacity property afterwards to see
			// the effect.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int GetBytes(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			// The array from GetBytes goes back to Lua through ToLua.Push, the same path used for
			// the result of ReverseOrder.
			byte[] array = netBuffer.GetBytes();
			ToLua.Push(L, array);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int SetPositionToLength(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			// Like Clear, this only changes receiver state; Position and Length can be read
			// through the registered properties to observe the change.
			netBuffer.SetPositionToLength();
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int Arrangement(IntPtr L)
	{
		int result;
		try
		{
			// Arrangement has two forms, told apart by count: the receiver alone, or the receiver
			// plus minLength.
			int num = LuaDLL.lua_gettop(L);
			if (num == 1)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// An omitted minLength is passed as -1.
				netBuffer.Arrangement(-1);
				result = 0;
			}
			else
			{
				if (num == 2)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					int minLength = (int)LuaDLL.luaL_checknumber(L, 2);
					netBuffer2.Arrangement(minLength);
					result = 0;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.Arrangement");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int AddBytes(IntPtr L)
	{
		int result;
		try
		{
			// AddBytes accepts 2, 3 or 4 stack values including the receiver, and a missing offset
			// or length is filled with 0. For example, b:AddBytes(data) calls AddBytes(data, 0,
			// 0), and b:AddBytes(data, 2) calls AddBytes(data, 2, 0).
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				byte[] bytes = ToLua.CheckByteBuffer(L, 2);
				int value = netBuffer.AddBytes(bytes, 0, 0);
				// The int returned by NetBuffer.AddBytes is pushed as a Lua integer, and this is
				// the only result in every form.
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					byte[] bytes2 = ToLua.CheckByteBuffer(L, 2);
					int offset = (int)LuaDLL.luaL_checknumber(L, 3);
					int value2 = netBuffer2.AddBytes(bytes2, offset, 0);
					LuaDLL.lua_pushinteger(L, value2);
					result = 1;
				}
				else
				{
					if (num == 4)
					{
						synevan.NetBuffer netBuffer3 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
						byte[] bytes3 = ToLua.CheckByteBuffer(L, 2);
						int offset2 = (int)LuaDLL.luaL_checknumber(L, 3);
						int length = (int)LuaDLL.luaL_checknumber(L, 4);
						int value3 = netBuffer3.AddBytes(bytes3, offset2, length);
						LuaDLL.lua_pushinteger(L, value3);
						result = 1;
					}
					else
					{
						result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.AddBytes");
					}
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int AddBuffer(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			// Slot 2 is checked as a NetBuffer, just like the receiver, whereas AddBytes reads
			// slot 2 as a byte buffer.
			synevan.NetBuffer buffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 2);
			int value = netBuffer.AddBuffer(buffer);
			LuaDLL.lua_pushinteger(L, value);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int AddLength(IntPtr L)
	{
		int result;
		try
		{
			// AddLength takes the receiver and a length, plus an optional position that is passed
			// as -1 when absent.
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				int length = (int)LuaDLL.luaL_checknumber(L, 2);
				netBuffer.AddLength(length, -1);
				result = 0;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					int length2 = (int)LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					netBuffer2.AddLength(length2, position);
					result = 0;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.AddLength");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteByte(IntPtr L)
	{
		int result;
		try
		{
			// Most Write wrappers below follow one pattern. Two stack values (receiver and value)
			// pass position -1, three pass the Lua-supplied position, and any other count raises a
			// Lua error.
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// The double from Lua is cast straight to byte in this wrapper, and an in-range
				// value loses only its fraction, so 65.9 writes 65.
				byte value2 = (byte)LuaDLL.luaL_checknumber(L, 2);
				int value = netBuffer.WriteByte(value2, -1);
				// The int returned by WriteByte is handed to Lua as the call's only result.
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					byte value3 = (byte)LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value4 = netBuffer2.WriteByte(value3, position);
					LuaDLL.lua_pushinteger(L, value4);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteByte");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteShort(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// Same conversion pattern narrowed to short, so 1000.6 becomes 1000 before the
				// write.
				short value2 = (short)LuaDLL.luaL_checknumber(L, 2);
				int value = netBuffer.WriteShort(value2, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					short value3 = (short)LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value4 = netBuffer2.WriteShort(value3, position);
					LuaDLL.lua_pushinteger(L, value4);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteShort");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteInt(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// The fraction is dropped toward zero, so -7.9 is written as -7.
				int value2 = (int)LuaDLL.luaL_checknumber(L, 2);
				int value = netBuffer.WriteInt(value2, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					int value3 = (int)LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value4 = netBuffer2.WriteInt(value3, position);
					LuaDLL.lua_pushinteger(L, value4);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteInt");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteUShort(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// A whole number in range passes through unchanged, so 65535.0 becomes the ushort
				// 65535.
				ushort value2 = (ushort)LuaDLL.luaL_checknumber(L, 2);
				int value = netBuffer.WriteUShort(value2, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					ushort value3 = (ushort)LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value4 = netBuffer2.WriteUShort(value3, position);
					LuaDLL.lua_pushinteger(L, value4);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteUShort");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteUInt(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// Casting to uint keeps values above int.MaxValue, so 3000000000 stays 3000000000,
				// which an int could not hold.
				uint num2 = (uint)LuaDLL.luaL_checknumber(L, 2);
				int value = netBuffer.WriteUInt(num2, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					uint num3 = (uint)LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value2 = netBuffer2.WriteUInt(num3, position);
					LuaDLL.lua_pushinteger(L, value2);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteUInt");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteBytes(IntPtr L)
	{
		int result;
		try
		{
			// WriteBytes spans 2 to 5 stack values. Two and three values both call the
			// two-parameter overload, whose second parameter gets -1 or the third Lua argument.
			// Four and five values call the four-parameter overload, whose last parameter is -1
			// unless a fifth argument supplies a position.
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				byte[] bytes = ToLua.CheckByteBuffer(L, 2);
				int value = netBuffer.WriteBytes(bytes, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					byte[] bytes2 = ToLua.CheckByteBuffer(L, 2);
					int offset = (int)LuaDLL.luaL_checknumber(L, 3);
					int value2 = netBuffer2.WriteBytes(bytes2, offset);
					LuaDLL.lua_pushinteger(L, value2);
					result = 1;
				}
				else
				{
					if (num == 4)
					{
						synevan.NetBuffer netBuffer3 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
						byte[] bytes3 = ToLua.CheckByteBuffer(L, 2);
						int offset2 = (int)LuaDLL.luaL_checknumber(L, 3);
						int length = (int)LuaDLL.luaL_checknumber(L, 4);
						int value3 = netBuffer3.WriteBytes(bytes3, offset2, length, -1);
						LuaDLL.lua_pushinteger(L, value3);
						result = 1;
					}
					else
					{
						if (num == 5)
						{
							synevan.NetBuffer netBuffer4 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
							byte[] bytes4 = ToLua.CheckByteBuffer(L, 2);
							int offset3 = (int)LuaDLL.luaL_checknumber(L, 3);
							int length2 = (int)LuaDLL.luaL_checknumber(L, 4);
							int position = (int)LuaDLL.luaL_checknumber(L, 5);
							int value4 = netBuffer4.WriteBytes(bytes4, offset3, length2, position);
							LuaDLL.lua_pushinteger(L, value4);
							result = 1;
						}
						else
						{
							result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteBytes");
						}
					}
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteDouble(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// luaL_checknumber already returns a double, so the value reaches WriteDouble with
				// no conversion.
				double value2 = LuaDLL.luaL_checknumber(L, 2);
				int value = netBuffer.WriteDouble(value2, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					double value3 = LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value4 = netBuffer2.WriteDouble(value3, position);
					LuaDLL.lua_pushinteger(L, value4);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteDouble");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteFloat(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// Narrowing to float rounds to single precision, so 0.1 is stored as the nearest
				// float, about 0.100000001.
				float value2 = (float)LuaDLL.luaL_checknumber(L, 2);
				int value = netBuffer.WriteFloat(value2, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					float value3 = (float)LuaDLL.luaL_checknumber(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value4 = netBuffer2.WriteFloat(value3, position);
					LuaDLL.lua_pushinteger(L, value4);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteFloat");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteLong(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// The 64-bit value is read with tolua_checkint64 rather than luaL_checknumber,
				// because a double cannot hold every long exactly above 2^53.
				long value2 = LuaDLL.tolua_checkint64(L, 2);
				netBuffer.WriteLong(value2, -1);
				// Unlike the narrower Write wrappers, nothing is pushed back here, so Lua sees
				// zero results.
				result = 0;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					long value3 = LuaDLL.tolua_checkint64(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					netBuffer2.WriteLong(value3, position);
					result = 0;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteLong");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteULong(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				// The unsigned counterpart uses tolua_checkuint64 for the same reason: a double
				// cannot represent every 64-bit value exactly.
				ulong value2 = LuaDLL.tolua_checkuint64(L, 2);
				netBuffer.WriteULong(value2, -1);
				// This form also returns zero results, matching WriteLong.
				result = 0;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					ulong value3 = LuaDLL.tolua_checkuint64(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					netBuffer2.WriteULong(value3, position);
					result = 0;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteULong");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int WriteUTF8(IntPtr L)
	{
		int result;
		try
		{
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				string value2 = ToLua.CheckString(L, 2);
				// The string from slot 2 is passed with position -1 when no third argument is
				// given, and the int that WriteUTF8 returns becomes the Lua result.
				int value = netBuffer.WriteUTF8(value2, -1);
				LuaDLL.lua_pushinteger(L, value);
				result = 1;
			}
			else
			{
				if (num == 3)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					string str = ToLua.CheckString(L, 2);
					int position = (int)LuaDLL.luaL_checknumber(L, 3);
					int value3 = netBuffer2.WriteUTF8(str, position);
					LuaDLL.lua_pushinteger(L, value3);
					result = 1;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.WriteUTF8");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int Skip(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 2);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			int count = (int)LuaDLL.luaL_checknumber(L, 2);
			// The count from slot 2 is truncated to an int before the call, and the int that Skip
			// returns is pushed back as the only result.
			int value = netBuffer.Skip(count);
			LuaDLL.lua_pushinteger(L, value);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadBytes(IntPtr L)
	{
		int result;
		try
		{
			// ReadBytes has only two forms. (receiver, length) returns a new array to Lua, while
			// (receiver, buffer, start, length) calls the fill overload and pushes nothing. Three
			// stack values go to the error branch.
			int num = LuaDLL.lua_gettop(L);
			if (num == 2)
			{
				synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
				int length = (int)LuaDLL.luaL_checknumber(L, 2);
				byte[] array = netBuffer.ReadBytes(length);
				ToLua.Push(L, array);
				result = 1;
			}
			else
			{
				if (num == 4)
				{
					synevan.NetBuffer netBuffer2 = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
					byte[] buffer = ToLua.CheckByteBuffer(L, 2);
					int start = (int)LuaDLL.luaL_checknumber(L, 3);
					int length2 = (int)LuaDLL.luaL_checknumber(L, 4);
					netBuffer2.ReadBytes(buffer, start, length2);
					// This form returns zero results, so the caller receives no array from it.
					result = 0;
				}
				else
				{
					result = LuaDLL.luaL_throw(L, "invalid arguments to method: synevan.NetBuffer.ReadBytes");
				}
			}
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadBool(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			bool b = netBuffer.ReadBool();
			// The bool is pushed as a Lua boolean, not as a number.
			LuaDLL.lua_pushboolean(L, b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadByte(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			byte n = netBuffer.ReadByte();
			// A byte value from 0 to 255 is widened to double and pushed as a plain Lua number.
			LuaDLL.lua_pushnumber(L, (double)n);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadUint8(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			byte n = netBuffer.ReadUint8();
			// This uses the same widening as ReadByte, so the result is a number in the 0 to 255
			// range.
			LuaDLL.lua_pushnumber(L, (double)n);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadInt8(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			sbyte b = netBuffer.ReadInt8();
			// The signed byte keeps its sign through the double cast, so a stored -5 comes back as
			// -5.
			LuaDLL.lua_pushnumber(L, (double)b);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadDouble(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			double d = netBuffer.ReadDouble();
			// The double is pushed exactly as it was read.
			LuaDLL.lua_pushnumber(L, d);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadFloat(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			float num = netBuffer.ReadFloat();
			// Widening float to double is exact, but the value keeps float precision, so a stored
			// 0.1f reads back as about 0.100000001.
			LuaDLL.lua_pushnumber(L, (double)num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadInt(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			int value = netBuffer.ReadInt();
			// The value is pushed as a Lua integer, through the same call used for the int results
			// of the write wrappers.
			LuaDLL.lua_pushinteger(L, value);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadUInt(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			uint num = netBuffer.ReadUInt();
			// The uint is converted implicitly to double for lua_pushnumber. Every uint is exactly
			// representable as a double, so 4000000000 arrives intact.
			LuaDLL.lua_pushnumber(L, num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadLong(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			long val = netBuffer.ReadLong();
			// tolua_pushint64 pushes a 64-bit value instead of a double, so values past 2^53, such
			// as 9007199254740993, stay exact.
			LuaDLL.tolua_pushint64(L, val);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadULong(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			ulong num = netBuffer.ReadULong();
			// tolua_pushuint64 does the same for unsigned values, avoiding the rounding that a
			// double push would apply to large ones.
			LuaDLL.tolua_pushuint64(L, num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadShort(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			short num = netBuffer.ReadShort();
			// The short is widened to double, and every value from -32768 to 32767 survives
			// exactly.
			LuaDLL.lua_pushnumber(L, (double)num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadUShort(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			ushort num = netBuffer.ReadUShort();
			// A ushort from 0 to 65535 is pushed as a Lua number with no loss.
			LuaDLL.lua_pushnumber(L, (double)num);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int ReadUTF8(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)ToLua.CheckObject<synevan.NetBuffer>(L, 1);
			string s = netBuffer.ReadUTF8();
			// The string read from the buffer goes back to Lua through lua_pushstring.
			LuaDLL.lua_pushstring(L, s);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int GetUTF8Length(IntPtr L)
	{
		int result;
		try
		{
			ToLua.CheckArgsCount(L, 1);
			// GetUTF8Length is static, so slot 1 holds the text and only the computed int is
			// returned to Lua.
			string text = ToLua.CheckString(L, 1);
			int value = synevan.NetBuffer.GetUTF8Length(text);
			LuaDLL.lua_pushinteger(L, value);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e);
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_Capacity(IntPtr L)
	{
		// o is declared outside the try so the catch can pass along whatever ToObject produced.
		// When slot 1 is nil, o stays null, reading the property through the null cast throws, and
		// the handler receives both the null object and the nil-index message.
		object o = null;
		int result;
		try
		{
			// Unlike the methods, which use CheckObject, the value is fetched with ToObject and
			// cast afterwards. A value of the wrong type therefore surfaces as a cast exception
			// that the catch below handles.
			o = ToLua.ToObject(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)o;
			int capacity = netBuffer.Capacity;
			LuaDLL.lua_pushinteger(L, capacity);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, o, "attempt to index Capacity on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_Position(IntPtr L)
	{
		object o = null;
		int result;
		try
		{
			// Nil and wrong-type handling is the same as for Capacity; only the property named in
			// the message differs.
			o = ToLua.ToObject(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)o;
			int position = netBuffer.Position;
			LuaDLL.lua_pushinteger(L, position);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, o, "attempt to index Position on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_Length(IntPtr L)
	{
		object o = null;
		int result;
		try
		{
			// Same pattern as the other getters, returning Length as a Lua integer.
			o = ToLua.ToObject(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)o;
			int length = netBuffer.Length;
			LuaDLL.lua_pushinteger(L, length);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, o, "attempt to index Length on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int get_BytesAvailable(IntPtr L)
	{
		object o = null;
		int result;
		try
		{
			// Same pattern again, here for BytesAvailable.
			o = ToLua.ToObject(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)o;
			int bytesAvailable = netBuffer.BytesAvailable;
			LuaDLL.lua_pushinteger(L, bytesAvailable);
			result = 1;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, o, "attempt to index BytesAvailable on a nil value");
		}
		return result;
	}

	[MonoPInvokeCallbackAttribute(typeof(LuaCSFunction))]
	private static int set_Position(IntPtr L)
	{
		object o = null;
		int result;
		try
		{
			o = ToLua.ToObject(L, 1);
			synevan.NetBuffer netBuffer = (synevan.NetBuffer)o;
			// The new value comes from slot 2 and is truncated to int, so 5.9 sets Position to 5.
			int position = (int)LuaDLL.luaL_checknumber(L, 2);
			netBuffer.Position = position;
			// A setter pushes nothing back to Lua.
			result = 0;
		}
		catch (Exception e)
		{
			result = LuaDLL.toluaL_exception(L, e, o, "attempt to index Position on a nil value");
		}
		return result;
	}

	/// <summary>
	/// Registers the members under synevan.NetBuffer with object as its base. Lua names must match
	/// these strings exactly. New maps to the constructor wrapper, and Capacity, Length and
	/// BytesAvailable have no setter, so they are read-only from Lua.
	/// </summary>
	public static void Register(LuaState L)
	{
		// BeginClass must come before every RegFunction and RegVar call, and EndClass must close
		// them, so that the entries attach to the synevan.NetBuffer class.
		L.BeginClass(typeof(synevan.NetBuffer), typeof(object), null);
		L.RegFunction("ReverseOrder", ReverseOrder);
		L.RegFunction("Attach", Attach);
		L.RegFunction("Clear", Clear);
		L.RegFunction("AdjustCapacity", AdjustCapacity);
		L.RegFunction("GetBytes", GetBytes);
		L.RegFunction("SetPositionToLength", SetPositionToLength);
		L.RegFunction("Arrangement", Arrangement);
		L.RegFunction("AddBytes", AddBytes);
		L.RegFunction("AddBuffer", AddBuffer);
		L.RegFunction("AddLength", AddLength);
		L.RegFunction("WriteByte", WriteByte);
		L.RegFunction("WriteShort", WriteShort);
		L.RegFunction("WriteInt", WriteInt);
		L.RegFunction("WriteUShort", WriteUShort);
		L.RegFunction("WriteUInt", WriteUInt);
		L.RegFunction("WriteBytes", WriteBytes);
		L.RegFunction("WriteDouble", WriteDouble);
		L.RegFunction("WriteFloat", WriteFloat);
		L.RegFunction("WriteLong", WriteLong);
		L.RegFunction("WriteULong", WriteULong);
		L.RegFunction("WriteUTF8", WriteUTF8);
		L.RegFunction("Skip", Skip);
		L.RegFunction("ReadBytes", ReadBytes);
		L.RegFunction("ReadBool", ReadBool);
		L.RegFunction("ReadByte", ReadByte);
		L.RegFunction("ReadUint8", ReadUint8);
		L.RegFunction("ReadInt8", ReadInt8);
		L.RegFunction("ReadDouble", ReadDouble);
		L.RegFunction("ReadFloat", ReadFloat);
		L.RegFunction("ReadInt", ReadInt);
		L.RegFunction("ReadUInt", ReadUInt);
		L.RegFunction("ReadLong", ReadLong);
		L.RegFunction("ReadULong", ReadULong);
		L.RegFunction("ReadShort", ReadShort);
		L.RegFunction("ReadUShort", ReadUShort);
		L.RegFunction("ReadUTF8", ReadUTF8);
		L.RegFunction("GetUTF8Length", GetUTF8Length);
		// Lua builds instances with NetBuffer.New(...), and the constructor wrapper chooses the
		// overload from the argument count and type.
		L.RegFunction("New", _Createyz_NetBuffer);
		// __tostring is routed to ToLua.op_ToString, so calling tostring on a buffer in Lua goes
		// through that helper.
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.RegVar("Capacity", get_Capacity, null);
		// Position is the only property registered with a setter, so it is the only one Lua can
		// assign.
		L.RegVar("Position", get_Position, set_Position);
		L.RegVar("Length", get_Length, null);
		L.RegVar("BytesAvailable", get_BytesAvailable, null);
		L.EndClass();
	}
}
