/*
 * Looks up a localized string by key in the "string" data store and fills in any format arguments.
 * When stringTest is on, found text is marked with "$" and missing keys with "@", so the two can
 * be told apart on screen.
 */
using FC;
using System;
using System.Security.Cryptography;
using UnityEngine;

public static class StringUtil
{
	public static string GetString(string key, params object[] args)
	{
		if(string.IsNullOrEmpty(key))
		{
			return string.Empty;
		}
		// Keys are lowercased, so a lookup ignores the caller's casing; the store's keys must be
		// lowercase to match.
		key = key.ToLower ();
		object str = Facade.Instance.dataStoreManager.GetValue("string", key);
		string value = string.Empty;
		// Only JValue entries count; a missing key or a non-scalar entry is treated as not found.
		if(str != null && str is Newtonsoft.Json.Linq.JValue)
		{
			value = str.ToString();
		}
		if(!string.IsNullOrEmpty(value))
		{
            if (GameStateSelectServer.stringTest)
            {
                if (args == null || args.Length == 0)
                {
                    return "$" + value;
                }
                else
                    return "$" + string.Format(value, args);
            }
            else
            {
                if (args == null || args.Length == 0)
                {
                    return value;
                }
                else
                    return string.Format(value, args);
            }
		}
        // When no text is found, the lowercased key itself is returned and no format arguments are
        // applied.
        if (GameStateSelectServer.stringTest)
        {
            return "@" + key;
        }
		else return key;
	}
}
