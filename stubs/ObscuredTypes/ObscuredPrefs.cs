// Stand-in for Anti-Cheat Toolkit's ObscuredPrefs: keeps plain values in UnityEngine.PlayerPrefs,
// each under its own key in the slot of its type (bools as ints 1/0, byte arrays as base64
// strings), so PlayerPrefs.HasKey answers for every type.
using System;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static string GetString(string key, string defaultValue)
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        /// <summary>
        /// The stored bytes; an empty array when the key is missing or holds no base64 text (the
        /// game also clears this key with SetString(key, "")).
        /// </summary>
        public static byte[] GetByteArray(string key)
        {
            try
            {
                return Convert.FromBase64String(PlayerPrefs.GetString(key, string.Empty));
            }
            catch (FormatException)
            {
                return new byte[0];
            }
        }

        public static void SetByteArray(string key, byte[] value)
        {
            PlayerPrefs.SetString(key, Convert.ToBase64String(value ?? new byte[0]));
        }

        public static bool HasKey(string key)
        {
            return PlayerPrefs.HasKey(key);
        }
    }
}
