/*
 * Wraps PlayerPrefs so that keys and values are both stored as strings passed through
 * Encryption.Encrypt. Three in-memory dictionaries cache values by plain key, one for each type.
 * Setters update the cache and write through to PlayerPrefs. Getters return a cached value first;
 * otherwise they read, decrypt, parse and cache the stored string. HasKey and DeleteKey consult
 * all three caches, while each getter checks only its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class SecuredPlayerPrefs
{

    static Dictionary<String, int> intValues=new Dictionary<string, int>();
    static Dictionary<String, float> floatValues =new Dictionary<string, float>();
    static Dictionary<String, String> stringValues =new Dictionary<string, string>();


    /// <summary>
    /// The caches are cleared as well, so no cached value outlives the wipe.
    /// </summary>
    public static void DeleteAll()
    {
        intValues.Clear();
        floatValues.Clear();
        stringValues.Clear();
        PlayerPrefs.DeleteAll();
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static bool HasKey(String key)
    {
        if (intValues.ContainsKey(key))
            return true;
        if (floatValues.ContainsKey(key))
            return true;
        if (stringValues.ContainsKey(key))
            return true;

        return PlayerPrefs.HasKey(Encryption.Encrypt(key));
    }

    public static void DeleteKey(String key)
    {
        if (intValues.ContainsKey(key))
            intValues.Remove(key);
        if (floatValues.ContainsKey(key))
            floatValues.Remove(key);
        if (stringValues.ContainsKey(key))
            stringValues.Remove(key);

        // The stored entry is removed even when no cache held the key.
        PlayerPrefs.DeleteKey(Encryption.Encrypt(key));
    }

    public static float GetFloat(String key)
    {
        if (floatValues.ContainsKey(key))
            return floatValues[key];
        

        // A missing key returns 0f, and nothing is cached.
        if (!PlayerPrefs.HasKey(Encryption.Encrypt(key)))
        {
            return 0f;
        }

        // The value is written with ToString and read back with Single.Parse, both using the
        // current culture. A stored string that does not parse throws a FormatException here.
        SetFloatDict(key,Single.Parse(Encryption.Decrypt(PlayerPrefs.GetString(Encryption.Encrypt(key)))));
        return floatValues[key];
    }

    /// <summary>
    /// Adds or overwrites the cached float without touching PlayerPrefs.
    /// </summary>
    public static void SetFloatDict(string key, float value) {
        if (floatValues.ContainsKey(key))
            floatValues[key] = value;
        else
            floatValues.Add(key, value);
    }

    public static void SetFloat(String key, float value)
    {
        SetFloatDict(key,value);
        PlayerPrefs.SetString(Encryption.Encrypt(key), Encryption.Encrypt(value.ToString()));
    }

    public static int GetInt(String key)
    {

        if (intValues.ContainsKey(key))
            return intValues[key];
        

        if (!PlayerPrefs.HasKey(Encryption.Encrypt(key)))
        {
            return 0;
        }

        // Works like GetFloat, but with Int32.Parse; a string that does not parse throws here.
        SetIntDict(key,Int32.Parse(Encryption.Decrypt(PlayerPrefs.GetString(Encryption.Encrypt(key)))));
        return intValues[key];
    }

    public static void SetIntDict(string key, int value) {
        if (intValues.ContainsKey(key))
            intValues[key] = value;
        else
            intValues.Add(key, value);
    }

    public static void SetInt(String key, int value)
    {
        SetIntDict(key,value);
        PlayerPrefs.SetString(Encryption.Encrypt(key), Encryption.Encrypt(value.ToString()));
    }



    public static String GetString(String key)
    {

        if (stringValues.ContainsKey(key))
            return stringValues[key];
        

        // No HasKey check comes before this read, so a missing key passes the PlayerPrefs default
        // through Decrypt and caches the result. ScoreUtils checks HasKey first.
        SetStringDict(key, Encryption.Decrypt(PlayerPrefs.GetString(Encryption.Encrypt(key))));
        return stringValues[key];
    }

    public static void SetStringDict(string key, string value) {
        if (stringValues.ContainsKey(key))
            stringValues[key] = value;
        else
            stringValues.Add(key, value);
    }

    /// <summary>
    /// PlayerPrefs.Save is not called here, so writing to disk depends on Unity's own saving or an
    /// explicit Save call.
    /// </summary>
    public static void SetString(String key, String value)
    {
        SetStringDict(key, value);
        PlayerPrefs.SetString(Encryption.Encrypt(key), Encryption.Encrypt(value));
    }
}
