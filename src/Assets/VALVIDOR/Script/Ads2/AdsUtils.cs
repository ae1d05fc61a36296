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
		public static string DESEncrypt(string txt, string key){
			byte[] keyBytes = ASCIIEncoding.UTF8.GetBytes(txt);
			byte[] valueBytes = ASCIIEncoding.ASCII.GetBytes(key);
			
			var des = new DESCryptoServiceProvider();
			var stream = new MemoryStream();
			var cryStream = new CryptoStream(stream, des.CreateEncryptor(valueBytes, valueBytes), CryptoStreamMode.Write);
			cryStream.Write(keyBytes, 0, keyBytes.Length);
			cryStream.FlushFinalBlock();
			cryStream.Close();
			
			keyBytes = stream.ToArray();
			return Convert.ToBase64String(keyBytes);
		}
		
		public static string DESDecrypt(string encryptString, string key){
			byte[] bytes = ASCIIEncoding.ASCII.GetBytes(key);
			byte[] keyBytes = Convert.FromBase64String(encryptString);
			var des = new DESCryptoServiceProvider();
			var stream = new MemoryStream();
			var cryStream = new CryptoStream(stream, des.CreateDecryptor(bytes, bytes), CryptoStreamMode.Write);
			cryStream.Write(keyBytes, 0, keyBytes.Length);
			cryStream.FlushFinalBlock();
			cryStream.Close();
			return UTF8Encoding.UTF8.GetString(stream.ToArray());
		}

	}
}
