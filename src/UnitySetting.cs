/*
 * A static wrapper over PlayerPrefs. Bools are stored as the ints 1 and 0, and objects are
 * binary-serialized and stored as base64 strings. Values are written to disk by Save, which calls
 * PlayerPrefs.Save.
 */
using System;
using System.Text;
using UnityEngine;
using LuaInterface;

public static class UnitySetting
{
    public static void Save() {
        PlayerPrefs.Save();
    }

    public static bool Has(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public static void Remove(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        // A missing key returns the default, and any nonzero stored int reads as true.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    public static void SetBool(string key, bool val)
    {
        PlayerPrefs.SetInt(key, val ? 1 : 0);
    }

    public static int GetInt (string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int val)
    {
        PlayerPrefs.SetInt(key, val);
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }

    public static void SetFloat(string key, float val)
    {
        PlayerPrefs.SetFloat(key, val);
    }

    public static string GetString(string key, string defaultValue = null)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string val)
    {
        PlayerPrefs.SetString(key, val);
    }

    /// <summary>
    /// NoToLua keeps this out of the Lua bindings. A missing or empty stored string returns
    /// defaultValue. Otherwise the base64 text is decoded and deserialized, and the cast to T
    /// throws if the stored object has another type.
    /// </summary>
    [NoToLuaAttribute]
    public static T GetObject<T>(string key, T defaultValue = default(T))
    {
        string stored = GetString(key);
        if (string.IsNullOrEmpty(stored)) return defaultValue;
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        byte[] bytes = Convert.FromBase64String(stored);
        System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes);
        defaultValue = (T)binFormat.Deserialize(ms);
        ms.Flush();
        ms.Close();
        return defaultValue;
    }

    [NoToLuaAttribute]
    public static void SetObject<T>(string key, T obj)
    {
        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binFormat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.MemoryStream ms = new System.IO.MemoryStream();
        binFormat.Serialize(ms, obj);
        // Rewinds the stream before copying out its bytes. Those bytes are then base64-encoded so
        // they fit in a PlayerPrefs string.
        ms.Position = 0;
        byte[] bytes = new byte[ms.Length];
        ms.Read(bytes, 0, bytes.Length);
        ms.Flush();
        ms.Close();
        SetString(key, Convert.ToBase64String(bytes));
    }
}
