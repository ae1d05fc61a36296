/*
 * Converts strings with DES in both directions: UTF-8 text is encrypted to Base64, and Base64 is
 * decrypted back to text. The ASCII bytes of the same key string serve as both the DES key and the
 * IV.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace VALVIDOR.Ads2 {
	public class AdsUtils {
		public AdsUtils ()
		{
		}
		/// <summary>
		/// DES takes a 64-bit key and IV, so the key should be 8 ASCII characters; other lengths
		/// make CreateEncryptor throw.
		/// </summary>
		public static string DESEncrypt(string txt, string key){
			byte[] dataBytes = ASCIIEncoding.UTF8.GetBytes(txt);
			byte[] keyBytes = ASCIIEncoding.ASCII.GetBytes(key);
			
			var des = new DESCryptoServiceProvider();
			var stream = new MemoryStream();
			var cryStream = new CryptoStream(stream, des.CreateEncryptor(keyBytes, keyBytes), CryptoStreamMode.Write);
			cryStream.Write(dataBytes, 0, dataBytes.Length);
			cryStream.FlushFinalBlock();
			cryStream.Close();
			
			dataBytes = stream.ToArray();
			return Convert.ToBase64String(dataBytes);
		}
		
		/// <summary>
		/// Input must be Base64 produced by DESEncrypt with the same key.
		/// </summary>
		public static string DESDecrypt(string encryptString, string key){
			byte[] keyBytes = ASCIIEncoding.ASCII.GetBytes(key);
			byte[] encryptedBytes = Convert.FromBase64String(encryptString);
			var des = new DESCryptoServiceProvider();
			var stream = new MemoryStream();
			var cryStream = new CryptoStream(stream, des.CreateDecryptor(keyBytes, keyBytes), CryptoStreamMode.Write);
			cryStream.Write(encryptedBytes, 0, encryptedBytes.Length);
			cryStream.FlushFinalBlock();
			cryStream.Close();
			return UTF8Encoding.UTF8.GetString(stream.ToArray());
		}

	}
}
