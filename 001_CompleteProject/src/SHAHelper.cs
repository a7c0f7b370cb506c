/*
 * Hashes key-value pairs. Each pair becomes key=value, the pairs are joined with &, and the text
 * is encoded as UTF-8, run through SHA-512 and returned as 128 lowercase hex characters.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

public class SHAHelper  {



	public static string SALT_KEY="salt";
	public static string SALT_VALUE="YOUR_SALT_VALUE";
	public static string GenerateHash(params KeyValuePair<string, string>[] keys)
	{
		string concatenated = string.Empty;
		for (int i = 0; i < keys.Length; i++)
		{
			// For the pairs (a,1),(b,2) the hashed text is a=1&b=2; keys and values go in exactly
			// as given.
			concatenated += keys[i].Key + "=" + keys[i].Value;

			if (i != keys.Length - 1)
			{
				concatenated += "&";
			}
		}

		byte[] inputBytes = Encoding.UTF8.GetBytes(concatenated);
		byte[] hash;
		using (SHA512 sha512 = new SHA512Managed())
		{
			hash = sha512.ComputeHash(inputBytes);
		}
		string hashStr = System.BitConverter.ToString(hash);
		hashStr = hashStr.Replace("-", string.Empty);
		hashStr = hashStr.ToLower();
		return hashStr;
	}
}
